/*
 * One common science branch. Its upgrades are kept both in a dictionary by ID and in a list in
 * insertion order, and that order gives card order and index. The alchemist level lookup and the
 * bonus totals read conditions and learned state from BalanceController.
 */
using System.Collections.Generic;

public class GeneralScienceBranch
{
    public int ID;
    public string Name;
    public string Description;
    public int ConditionUserLevel;
    public List<int> UpgradeList = new List<int>();

    private Dictionary<int, GeneralUpgrade> upgrades = new Dictionary<int, GeneralUpgrade>();

    public GeneralScienceBranch(int id, string name, string description, int conditionUserLevel)
    {
        ID = id;
        Name = name;
        Description = description;
        ConditionUserLevel = conditionUserLevel;
    }

    public void AddUpgrade(GeneralUpgrade upgrade)
    {
        // Duplicate IDs are ignored, so the list and the dictionary stay in step.
        if (!upgrades.ContainsKey(upgrade.ID))
        {
            upgrades.Add(upgrade.ID, upgrade);
            UpgradeList.Add(upgrade.ID);
        }
    }

    public int GetCount()
    {
        return UpgradeList.Count;
    }

    public GeneralUpgrade GetUpgrade(int upgradeID)
    {
        GeneralUpgrade upgrade;
        // An unknown ID yields null instead of throwing.
        upgrades.TryGetValue(upgradeID, out upgrade);
        return upgrade;
    }

    public int GetUpgradeIndex(int upgradeID)
    {
        // Returns -1 when the ID is not in the branch.
        return UpgradeList.IndexOf(upgradeID);
    }

    /// <summary>
    /// The upgrade that the given level of the alchemist building unlocks
    /// </summary>
    public GeneralUpgrade GetUpgradeForAlchemistLevel(int level)
    {
        foreach (int id in UpgradeList)
        {
            // Returns the first upgrade in list order whose unlock condition asks for exactly this
            // building level; an upgrade with a missing condition is skipped.
            ConditionInfo condition = BalanceController.Instance.getConditionInfo(upgrades[id].unlock_condition_ID);
            if (condition != null && condition.CapitalBuildingLevel == level)
            {
                return upgrades[id];
            }
        }
        return null;
    }

    /// <summary>
    /// Sum of the bonus of the given type over the upgrades the player has learned
    /// </summary>
    public float GetTotalUpgradeEffect(int bonusID)
    {
        float total = 0;
        foreach (int id in UpgradeList)
        {
            // Unlearned upgrades add nothing, while every matching bonus row of a learned upgrade
            // adds its value; e.g. two learned upgrades with 0.05 each give 0.1.
            if (BalanceController.Instance.isCommonUpgradeIsLearned(id))
            {
                foreach (GeneralUpgradeBonus bonus in upgrades[id].BonusList)
                {
                    if (bonus.ID == bonusID)
                    {
                        total += bonus.Value;
                    }
                }
            }
        }
        return total;
    }
}
