using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spells
{
    // Base of the battle spells: placed on the map, it triggers its effect TriggeringCount times over Duration
    // seconds, then ends its effect and removes itself.
    public abstract class SpellBehaviour : MonoBehaviour
    {
        // Spell upgrade bonus stats (MagicUpgradeBonus.stat_id).
        public const int StatDamage = 1;
        public const int StatHeal = 2;
        public const int StatDecreaseArmor = 3;

        [Serializable]
        public class StatInfo
        {
            public int Damage;
            public int Heal;
            public int DecreaseArmor;
        }

        [Header("Spell")]
        public float Range;
        public bool SquadTargeted;
        public float Duration;
        public int TriggeringCount = 1;
        public float VisualsScale = 1f;
        // Time the object stays after the effect ends, for hits and particles still running.
        public float FadeTime = 1f;

        public StatInfo statInfo = new StatInfo();

        // Units the effect has already hit, by instance id.
        protected Dictionary<int, HeroAI> HittedList = new Dictionary<int, HeroAI>();

        private bool Ended;

        public void AssignAditionalStats(List<MagicUpgradeBonus> bonuses)
        {
            statInfo = new StatInfo();
            foreach (MagicUpgradeBonus bonus in bonuses)
            {
                if (bonus.stat_id == StatDamage)
                {
                    statInfo.Damage = bonus.stat_value;
                }
                else if (bonus.stat_id == StatHeal)
                {
                    statInfo.Heal = bonus.stat_value;
                }
                else if (bonus.stat_id == StatDecreaseArmor)
                {
                    statInfo.DecreaseArmor = bonus.stat_value;
                }
            }
        }

        public virtual void Initialize()
        {
            HittedList.Clear();
            Ended = false;
            StartCoroutine(Run());
        }

        public virtual void Initialize(Squad sq)
        {
            Initialize();
        }

        public abstract void SpellEffect();

        public virtual void EffectEnd()
        {
            Ended = true;
        }

        // A spell without a squad-targeted form works on the area around the squad it was cast on.
        protected void ThrowNoSquadTargetImplementation()
        {
            Debug.LogWarning(GetType().Name + " has no squad-targeted form; cast on the squad's area");
            Initialize();
        }

        IEnumerator Run()
        {
            int count = Mathf.Max(1, TriggeringCount);
            float step = Duration / count;
            for (int i = 0; i < count && !Ended; i++)
            {
                SpellEffect();
                if (step > 0f)
                {
                    yield return new WaitForSeconds(step);
                }
                else
                {
                    yield return null;
                }
            }

            if (!Ended)
            {
                EffectEnd();
            }
            Ended = true;
            yield return new WaitForSeconds(FadeTime);
            Destroy(gameObject);
        }
    }
}
