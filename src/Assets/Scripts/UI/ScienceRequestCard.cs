/*
 * Card that shows a required common science upgrade: the localized name of its branch, its level
 * and its icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScienceRequestCard : MonoBehaviour
{
    public Text ScienceName;
    public Text LevelLabel;
    public Image Icon;

    /// <summary>
    /// Shows the common science upgrade that is required
    /// </summary>
    public void UpdateInfo(int upgradeID)
    {
        GeneralUpgrade upgrade = BalanceController.Instance.GetGeneralUpgrade(upgradeID);
        GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(upgrade.BranchID);
        ScienceName.text = TextController.Instance.getText("science.name." + upgrade.BranchID);
        // The level shown is the upgrade's position in its branch plus one, so the branch's first
        // upgrade reads as level 1.
        LevelLabel.text = string.Empty + (branch.GetUpgradeIndex(upgradeID) + 1) + " " + TextController.Instance.getText("Label_Level");
        // The icon is replaced only when storage has one; otherwise the previous sprite stays.
        Sprite icon = Storage.Instance.GetAlchemistIcon(upgradeID);
        if (icon != null)
        {
            Icon.sprite = icon;
        }
    }
}
