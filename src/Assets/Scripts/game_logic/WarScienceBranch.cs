/*
 * A war science branch for one unit type, with its upgrades kept in insertion order. Progress and
 * bonus totals count only the upgrades that BalanceController reports as learned.
 */
using System;
using System.Collections.Generic;

public class WarScienceBranch
{
    public int ID;
    public int UnitTypeID;
    public string Name;
    public string Description;
    public List<WarUpgrade> UpgradeList = new List<WarUpgrade>();

    public void AddUpgrade(WarUpgrade upgrade)
    {
        UpgradeList.Add(upgrade);
    }

    /// <summary>
    /// Number of upgrades of the branch the player has learned
    /// </summary>
    public int GetBranchProgress()
    {
        int progress = 0;
        foreach (WarUpgrade upgrade in UpgradeList)
        {
            if (BalanceController.Instance.IsWarUpgradeLearned(upgrade.UpgradeID))
            {
                progress++;
            }
        }
        return progress;
    }

    /// <summary>
    /// Upgrade by index; past the end the last one
    /// </summary>
    public WarUpgrade GetUpgradeByIndex(int index)
    {
        // In an empty branch the index becomes -1 and the call throws; a negative index throws as
        // well.
        return UpgradeList[Math.Min(index, UpgradeList.Count - 1)];
    }

    public float GetTotalUpgradeEffect(int bonusID)
    {
        float total = 0;
        foreach (WarUpgrade upgrade in UpgradeList)
        {
            if (BalanceController.Instance.IsWarUpgradeLearned(upgrade.UpgradeID))
            {
                // Each learned upgrade adds its bonus of this type.
                total += upgrade.GetBonusOfType(bonusID);
            }
        }
        return total;
    }
}
