using System.Collections.Generic;

public class CapitalBuildingLevel
{
    public int ID;
    public int CapitalBuildingID;
    public int Level;
    public int[] BuildConditionID = new int[5];
    public List<CapitalBuildingStat> Stats = new List<CapitalBuildingStat>();

    public void AddStat(CapitalBuildingStat stat)
    {
        Stats.Add(stat);
    }

    /// <summary>
    /// Value of a stat type (capital_building_stat id) at this level, null if the level has none.
    /// </summary>
    public CapitalBuildingStat GetStat(int statID)
    {
        foreach (CapitalBuildingStat stat in Stats)
        {
            if (stat.CapitalBuildingStatID == statID)
            {
                return stat;
            }
        }
        return null;
    }
}
