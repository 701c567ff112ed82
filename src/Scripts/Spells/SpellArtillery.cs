/*
 * Area strike spell built on SpellBehaviour. Initialize sizes the ground ring to Range, then runs
 * the base setup. Each SpellEffect picks a random point within Range, plays the next shred effect
 * there, and after 0.2 s spawns a hole and damages units within ShredRange by a fraction of their
 * full HP. It has no squad-targeted form.
 */
using Spells;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Spells
{
    public class Artillery : SpellBehaviour
    {

        [Space(5)]
        [Header("Artillery Settings")]
        public SpriteRenderer GroundImage;
        public float ShredRange;

        public ParticleSystem[] ShredsFX;
        Vector3 prevLandPoint;
        int ActiveShred;

        public override void Initialize()
        {
            // The ring's x and y scale follow Range times VisualsScale; z stays 1 for the flat
            // sprite.
            Vector3 RingVisualRadius = new Vector3(Range * VisualsScale, Range * VisualsScale, 1);
            GroundImage.transform.localScale = RingVisualRadius;
            base.Initialize();          
        }

        public override void Initialize(Squad sq)
        {
            ThrowNoSquadTargetImplementation();
        }



        /// <summary>
        /// Get random point 
        /// </summary>
        /// <returns> vector of random point near to casting point </returns>
        private Vector3 GetRandomPoint()
        {
            // Integer offsets pick a point in a 200 by 200 square; its direction from the spell,
            // scaled by Range times a random 0 to 1, gives a point within Range.
            float x = Random.Range(-100, 100);
            float z = Random.Range(-100, 100);
            float userChangeRadius = Random.value;

            Vector3 dir = new Vector3(x, 0, z);
            Vector3 direction = dir - transform.position;
            direction = direction.normalized;
            direction *= Range * userChangeRadius;

            Vector3 targetPoint = transform.position + direction;

            return targetPoint;
        }

        public override void SpellEffect()
        {
            Vector3 HitPoint = GetRandomPoint();

            // For wider areas, up to 10 tries look for a point more than 1.5 from the last
            // landing; if all fail, the last try is used.
            if (Range>2)
            for (int i = 0; i < 10; i++)
            {
                    HitPoint = GetRandomPoint();

                if (Vector3.Distance(HitPoint, prevLandPoint) > 1.5f)
                    break;
            }

            // Cycles through the shred effects in turn, wrapping to 0 at the end of the array.
            ActiveShred++;
            if (ActiveShred >= ShredsFX.Length)
                ActiveShred = 0;

            ShredsFX[ActiveShred].Play();
            ShredsFX[ActiveShred].transform.position = HitPoint;
            StartCoroutine(ProcessHit(HitPoint, 0.2f));
        }


        public IEnumerator ProcessHit(Vector3 pos,float Delay)
        {
            yield return new WaitForSeconds(Delay);

            BattleController.Instance.SpawnHoleRequest(pos);           
            // Updated only after the delay, so hits less than 0.2 s apart compare against the
            // older landing point.
            prevLandPoint = pos;
            MakeDamage(pos);
        }


        /// <summary>
        /// Average damage on map strike
        /// </summary>
        /// <param name="pos"> Center of blow point position </param>
        private void MakeDamage(Vector3 pos)
        {
            List<HeroAI> enemies = BattleController.Instance.GetEnemiesWithInRange(pos, ShredRange, 2);
            // Damage is a share of each unit's full HP, e.g. Damage 500 gives 0.05, so a unit with
            // FullHP 200 takes 10.
            float DamagePercent = statInfo.Damage * 0.0001f;           

            foreach (HeroAI enemy in enemies)
            {
                if (enemy.HP > 0)
                {
                    float damage = enemy.FullHP * DamagePercent;
                    enemy.TakeDamage(damage);
                }
            }
        }

        public override void EffectEnd() { base.EffectEnd(); }
    }
}
