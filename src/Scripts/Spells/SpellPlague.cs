/*
 * Armour-lowering spell built on SpellBehaviour. Each SpellEffect lowers melee and ranged armour
 * by DecreaseArmor for every unit in Range that is not yet in BeenHitted. Each unit is therefore
 * weakened once per cast, however many ticks it stays in the area. EffectEnd restores the recorded
 * units from their reference armour values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Spells
{
    public class Plague : SpellBehaviour
    {
        [Header("Plague Settings")]
        [Space(5)]
        public SpriteRenderer GroundImage;
        public ParticleSystem PoisonParticle;

        public Dictionary<int, HeroAI> BeenHitted = new Dictionary<int, HeroAI>();
        void Start()
        {
            Debug.Log("Plague spell");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Initialize(Squad sq)
        {
            ThrowNoSquadTargetImplementation();
        }

        public override void SpellEffect()
        {
            List<HeroAI> enemies = BattleController.Instance.GetEnemiesWithInRange(transform.position, Range, 2);

            foreach (HeroAI enemy in enemies)
            {
                // The instance ID keys the dictionary, so a unit that stays in the area is not
                // weakened again.
                if (!BeenHitted.ContainsKey(enemy.GetInstanceID()))
                {
                    enemy.ArmorMelee -= statInfo.DecreaseArmor;
                    enemy.ArmorRanged -= statInfo.DecreaseArmor;

                    BeenHitted.Add(enemy.GetInstanceID(), enemy);
                }
            }
        }

        public override void EffectEnd()
        {
            foreach (KeyValuePair<int, HeroAI> punishedUnit in BeenHitted)
            {
                // Restores the reference values instead of adding DecreaseArmor back, so any other
                // armour change made meanwhile is replaced as well.
                punishedUnit.Value.ArmorMelee = punishedUnit.Value.RefArmorMelee;
                punishedUnit.Value.ArmorRanged = punishedUnit.Value.RefArmorRanged;
            }
        }
    }
}
