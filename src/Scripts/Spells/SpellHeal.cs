/*
 * Healing spell built on SpellBehaviour. Each SpellEffect heals at most one unit in Range that was
 * not healed before during this cast, and records it in HittedList. The first pass prefers wounded
 * living units; the second takes any living one. Healed HP is capped at the squad's UnitHP, and a
 * heal particle is attached to the unit. EffectEnd stops all child particle systems.
 */
using Spells;
using System.Collections.Generic;
using UnityEngine;

namespace Spells
{
    public class Heal : SpellBehaviour
    {

        [Space(5)]
        [Header("Heal Settings")]
        public SpriteRenderer GroundImage;
        public GameObject TargetHealParticle;

        private void Start()
        {
            Debug.Log("Heal spell");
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
            // Side 1 is passed here; the list order decides which unit is picked first in each
            // pass.
            List<HeroAI> enemies = BattleController.Instance.GetEnemiesWithInRange(transform.position, Range, 1);

            foreach (HeroAI enemy in enemies)
            {
                if (!HittedList.ContainsKey(enemy.GetInstanceID()))
                {
                    // Only living units below FullHP qualify in this first pass.
                    if (enemy.FullHP- enemy.HP>0 && enemy.HP>0)
                    {

                        enemy.HP += statInfo.Heal;

                        // The cap is the squad's UnitHP, not the unit's FullHP.
                        if (enemy.HP > enemy.MySquad.UnitHP)
                            enemy.HP = enemy.MySquad.UnitHP;

                        SetHealParticle(enemy);

                        BattleInterface.Instance.UpdatePlayersHP(1);
                        
                        HittedList.Add(enemy.GetInstanceID(), enemy);
                        // Returning after one heal limits each effect tick to a single unit.
                        return;
                    }
                }
            }
           // Just another one target
            foreach (HeroAI enemy in enemies)
            {
                if (!HittedList.ContainsKey(enemy.GetInstanceID()))
                {
                    if (enemy.HP > 0           )
                    {

                        enemy.HP += statInfo.Heal;

                        if (enemy.HP > enemy.MySquad.UnitHP)
                            enemy.HP = enemy.MySquad.UnitHP;

                        SetHealParticle(enemy);

                        BattleInterface.Instance.UpdatePlayersHP(1);
                        
                        HittedList.Add(enemy.GetInstanceID(), enemy);

                        return;
                    }
                }
            }
        }

        public void SetHealParticle(HeroAI hero)
        {
            GameObject particle = Instantiate(TargetHealParticle, hero.transform.position,Quaternion.identity);
            particle.SetActive(true);
            // Parented to the hero so the particle follows it, then moved to its centre.
            particle.transform.SetParent(hero.transform);
            particle.transform.localPosition = Vector3.zero;
            
        }

        public override void EffectEnd()
        {
            base.EffectEnd();
            ParticleSystem[] AllFX = GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem child in AllFX)
                child.Stop();

        }
    }
}
