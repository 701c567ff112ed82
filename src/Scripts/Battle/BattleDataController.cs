/*
 * A static single instance holds per-battle sums for each side, keyed by static unit id.
 * Initialize empties both tables. Each AddToSquadData call then counts one squad for its side and
 * adds that squad's damage and survivors.
 */
using System.Collections.Generic;

// Squad statistics of the last battle, by unit type, for the result windows (kept across the scene change).
public class BattleDataController
{
    public static BattleDataController Instance = new BattleDataController();

    public class SquadData
    {
        public int UnitID;
        public int SquadCount;
        public int DamageDealt;
        public int AliveCount;
    }

    public Dictionary<int, SquadData> MyTypedSquadData = new Dictionary<int, SquadData>();
    public Dictionary<int, SquadData> EnemyTypedSquadData = new Dictionary<int, SquadData>();

    public void Initialize()
    {
        MyTypedSquadData.Clear();
        EnemyTypedSquadData.Clear();
    }

    public void AddToSquadData(int unitID, int team, int damageDealt, int aliveCount)
    {
        // Team 1 is the player's side; any other team value goes to the enemy table.
        Dictionary<int, SquadData> typed = team == 1 ? MyTypedSquadData : EnemyTypedSquadData;
        SquadData data;
        if (!typed.TryGetValue(unitID, out data))
        {
            data = new SquadData();
            data.UnitID = unitID;
            typed.Add(unitID, data);
        }
        data.SquadCount++;
        data.DamageDealt += damageDealt;
        // Negative alive counts add nothing: -2 adds 0, while 3 adds 3.
        data.AliveCount += aliveCount < 0 ? 0 : aliveCount;
    }
}
