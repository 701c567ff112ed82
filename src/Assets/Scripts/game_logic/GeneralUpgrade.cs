/*
 * A common science upgrade with its unlock and upgrade condition IDs and its bonus rows, which
 * GeneralScienceBranch sums by bonus ID.
 */
using System.Collections.Generic;

public class GeneralUpgrade
{
    public int ID;
    public int BranchID;
    public int unlock_condition_ID;
    public int upgrade_condition_ID;
    public List<GeneralUpgradeBonus> BonusList = new List<GeneralUpgradeBonus>();

    public GeneralUpgrade(int id, int branchID, int unlockConditionID, int upgradeConditionID)
    {
        ID = id;
        BranchID = branchID;
        unlock_condition_ID = unlockConditionID;
        upgrade_condition_ID = upgradeConditionID;
    }

    /// <summary>
    /// Builds a text key from the branch ID, so every upgrade of one branch shares the same name
    /// key.
    /// </summary>
    public string Name
    {
        get
        {
            return "science.name." + BranchID;
        }
    }
}

public class GeneralUpgradeBonus
{
    public int DynamicID;
    public int ID;
    public int UpgradeID;
    public float Value;

    public GeneralUpgradeBonus(int dynamicID, int staticID, int upgradeID, float value)
    {
        DynamicID = dynamicID;
        ID = staticID;
        UpgradeID = upgradeID;
        Value = value;
    }
}
