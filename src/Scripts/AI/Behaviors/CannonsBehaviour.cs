/*
 * Cannon unit built on HeroAI, with a reload cycle driven by animation callbacks. Finishing
 * "Ready" sends it idle and schedules ReloadEnd after ReloadTime, which clears wait_for_reload.
 * Finishing "Shoot" then fires a splash shot near the target, unless the cannon is still
 * reloading, and sets the flag again. Close combat makes it inactive. Death spawns a typed corpse
 * before the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
public class CannonAI : HeroAI
{
    public bool deebug;
    /// <summary>
    /// Once set, later EnemyIsInBlindZone calls skip the search.
    /// </summary>
    bool NoEnemyInReach;

    public List<HeroAI> hits;

    bool CantShoot;
    public bool ReloadStage;

    bool inCloseBattle;
    
    /// <summary>
    /// Implementation of CannonAI
    /// </summary>
    void Start()
    {
        base.Start();
        // Turns on custom reload handling, which the CustomReloadAction override below supplies.
        UsesCustomReload(true);
        BattleStorage.Instance.CannosFXSpawnRequest();
        
        // Assigned after base.Start, so this value holds over anything set there.
        BlindDistance = 10;
    }
    
    public override void EnemyIsInBlindZone()
    {
        if (NoEnemyInReach == false)
        {
            EnemyTarget = null;
            SearchNewEnemy();

            // No reachable enemy found: the cannon stays idle instead of searching on every call.
            if (EnemyTarget == null)
            {
                NoEnemyInReach = true;
                CurrentState = HeroState.Idle;
            }
        }
    }


    public void ShootAnimEnd()
    {
        if (UnitID==26)
        {
            LogController.Log("ShootAnimEnd", LogController.LogType.Info);
        }
        if (wait_for_reload == false)
        {
            if (EnemyTarget != null)
            {
                Vector3 TargetBlow = EnemyTarget.transform.position;
                // Scatters the impact point up to 2.5 units on x and z around the target.
                TargetBlow.x = TargetBlow.x + UnityEngine.Random.Range(-2.5f, 2.5f);
                TargetBlow.z = TargetBlow.z + UnityEngine.Random.Range(-2.5f, 2.5f);        
              Dictionary<float, HeroAI> enemies = BattleController.Instance.GetEnemiesWithDistance(TargetBlow, 1f, MySquad.EnemyTeamID);

                BattleStorage.Instance.CannonFXActivateRequest(TargetBlow);
                foreach (KeyValuePair<float, HeroAI> enemy in enemies)
                {
                    HeroAI enemyManager = enemy.Value;
                    float eff_rad = 1f;
                    float distance = enemy.Key;
                    // Falloff within radius 1: factor = 1 - distance + 0.2, capped at 1; distance
                    // 0.5 gives 0.7, distance 0.2 or less gives 1, distance 1 gives 0.2.
                    float dist = 1f - distance / eff_rad;
                    dist += 0.2f;
                    if (dist > 1f)
                        dist = 1f;

                    float damage = DamageRanged * dist;
                    enemyManager.TakeDamage(damage);
                    MySquad.TotalDamageDealt += (int)damage;
                }
                BattleController.Instance.SpawnHoleRequest(TargetBlow);
            }
            // Set even when there is no target, so the next shot waits for a new ReloadEnd.
            wait_for_reload = true;
        }
    }
    
    public override void TakeCloseBattle(HeroAI closeEnemy)
    {
        LogController.Log("CloseOne", LogController.LogType.Info);

        
        inCloseBattle = true;
        CantShoot = true;
        CurrentState = HeroState.Inactive;
    }
    public override void CustomReloadAction(int AnimProjection)
    {
        CurrentState = HeroState.Reload;
        wait_for_reload = true;
        Character.SetAnimation("Ready", AnimProjection, true);
    }

    /// <summary>
    /// OnAnimFinished for Cannon
    /// </summary>
    /// <param name="anim_name"> name of animation </param>
    public override void OnAnimFinished(string anim_name)
    {
        // The end of an idle cycle puts the cannon into reload.
        if (anim_name == "Idle")
        {
            wait_for_reload = true;
            CurrentState = HeroState.Reload;
           
        }
        if (anim_name == "Dead")
        {
           // Guards the corpse spawn so it happens at most once, although Disappear and Destroy
           // run on every "Dead" callback.
           if (CurrentState!=HeroState.Disappear)
            {
                CurrentState = HeroState.Disappear;
                int proj = Character.Projection;
                GameObject obj = BattleStorage.Instance.GetTypedDeadObject(UnitID, proj);
                if (obj != null)
                {
                    float direction = 1;
                    // Projections above 5 face the other way, so the corpse's x offset is
                    // mirrored.
                    if (GetProjection() > 5)
                        direction = -1;
                    

                    Vector3 spawn_pos = transform.position;
                    spawn_pos.x += obj.transform.localPosition.x * direction;
                    spawn_pos.z += obj.transform.localPosition.z;
                    GameObject body = GameObject.Instantiate(obj, spawn_pos, transform.rotation);
                    body.transform.SetParent(BattleController.Instance.ArmyRoot.transform);
                }
            }
            Disappear();
            Destroy(gameObject);
        }
        if (anim_name == "Shoot")
        {
            ShootAnimEnd();
        }
        if (anim_name == "Ready")
        {
            CurrentState = HeroState.Idle;
            NavigationState = NavigationType.Free;
            wait_for_reload = true;
            Character.SetAnimation("Idle", GetAnimProjection(), true);
            // After ReloadTime seconds ReloadEnd clears wait_for_reload, and ShootAnimEnd can fire
            // again.
            Invoke("ReloadEnd", ReloadTime);
        }
    }

    public void ReloadEnd()
    {
        wait_for_reload = false;
    }

   
}
