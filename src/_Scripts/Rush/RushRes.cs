/*
 * Holds one raid record read from the server, with derived views. State is set by
 * RushInfo.SetRushList; IsAttack and OpponentID follow from it. UnitsInfo merges the units array
 * by unit_id on first read.
 */
using System;
using System.Collections.Generic;

// One raid from the server's rush list (attacks or defends), read by JsonHelper.
[Serializable]
public class RushRes
{
    public int id;
    public int attacker_id;
    public int defender_id;
    public string opponent_name;
    public int opponent_level;
    public int is_win;
    public int gold;
    public int stars_count;
    public int timestamp;
    public RushUserUnit[] units;

    public RushState State { get; set; }

    private Dictionary<int, RushUserUnit> unitsInfo;

    // The attacking army by unit id.
    public Dictionary<int, RushUserUnit> UnitsInfo
    {
        get
        {
            // Built once and cached, so later changes to units are not seen unless the setter
            // replaces the cache.
            if (unitsInfo == null)
            {
                unitsInfo = new Dictionary<int, RushUserUnit>();
                if (units != null)
                {
                    foreach (RushUserUnit unit in units)
                    {
                        RushUserUnit known;
                        // Duplicate ids add up: two entries for unit 5 with counts 2 and 3 give
                        // one entry with count 5, at the first entry's level. Copies keep the
                        // units array unchanged.
                        if (unitsInfo.TryGetValue(unit.unit_id, out known))
                            known.unitsCount += unit.unitsCount;
                        else
                            unitsInfo.Add(unit.unit_id, new RushUserUnit() { unit_id = unit.unit_id, unit_level = unit.unit_level, unitsCount = unit.unitsCount });
                    }
                }
            }
            return unitsInfo;
        }
        set { unitsInfo = value; }
    }

    public bool IsAttack
    {
        get { return State == RushState.WIN || State == RushState.LOOSE; }
    }

    public int OpponentID
    {
        // For an attack the opponent is the defender; for a defence it is the attacker.
        get { return IsAttack ? defender_id : attacker_id; }
    }
}

[Serializable]
public class RushUserUnit
{
    public int unit_id;
    public int unit_level;
    /// <summary>
    /// A new RushUserUnit starts with a count of 1.
    /// </summary>
    public int unitsCount = 1;
}
