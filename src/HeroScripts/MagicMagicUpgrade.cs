/*
 * Data holders for spells from balance data. A Magic keeps its per-level MagicUpgrade entries
 * keyed by level. Each upgrade carries cost, radius, duration, trigger count and a list of stat
 * bonuses. MagicStat pairs a stat id with a name.
 */
using System.Collections.Generic;
using UnityEngine;
#region magic

public class Magic
{ 
    public int ID;
    public string Name;
    public string Description;
    public int MagicID;
    public int Level;
    public bool isSelected;

    public Dictionary<int, MagicUpgrade> upgrades = new Dictionary<int, MagicUpgrade>();
 
    /// <summary>
    /// Any non-zero value marks the spell selected; SpellController.LoadSpells builds buttons only
    /// for selected spells.
    /// </summary>
    public void SetSpellState(int Value)
    {
        if (Value == 0)
            isSelected = false;
        else
            isSelected = true;
    }

    /// <summary>
    /// Returns null with a warning when the level has no entry, so callers must check for null.
    /// </summary>
    public MagicUpgrade GetMagicUpgrade(int Level)
    {
        if (upgrades.ContainsKey(Level))
            return upgrades[Level];

        Debug.LogWarning("No such magic upgrade found!");
        return null;
    }
}

public class MagicUpgrade
{
    public int id;
    public int level_id;
    public int magic_id;
    public int triggering_count;
    public int upgrade_condition_id;

    public int activation_cost;

    public float area_radius;
    public float duration;

    public List<MagicUpgradeBonus> bonus = new List<MagicUpgradeBonus>();    
}

public class MagicUpgradeBonus
{
    public int id;
    public int magic_level_id;
    public int stat_id;
    public int stat_value;
}
public class MagicStat
{
   public int id;
   public string name;
}
#endregion
