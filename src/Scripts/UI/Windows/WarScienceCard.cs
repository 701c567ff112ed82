/*
 * Shows one army branch's next science upgrade, with its crystal price, progress and first bonus.
 * UpdateInfo compares a capital building's level against the upgrade's unlock condition and stores
 * the result in Unlocked and UnlockCondition. PressUpgrade depends on those stored values, so
 * UpdateInfo must run first. An unlocked card sends the upgrade when the player has enough
 * crystals; a locked one opens a window naming the building and level needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarScienceCard : MonoBehaviour
{
    public Text BranchName;
    public Text CurrentBonusLabel;
    public Text AddBonusLabel;
    public Text PriceLabel;
    public Text BonusName;

    public int ID;
    private ConditionInfo UnlockCondition;
    private bool Unlocked;


    public void UpdateInfo()
    {
        var branch = BalanceController.Instance.GetWarBranch(ID);
        // The text key is built from the ID, so ID 2 reads "Army.Type2".
        BranchName.text = TextController.Instance.getText("Army.Type" + ID);

        var progress = branch.GetBranchProgress();

        Debug.Log($"branch {ID} progress:{progress}");

        var curUpgrade = branch.GetUpgradeByIndex(progress);

        var upgradeConditionId = curUpgrade.UpgradeConditionID;
        var conditionInfo = BalanceController.Instance.getConditionInfo(upgradeConditionId);

        PriceLabel.text = string.Empty + conditionInfo.DonateCurrency;

        // The current bonus label shows the branch progress index.
        CurrentBonusLabel.text = string.Empty + progress;

        var curBonus = curUpgrade.GetFirstBonus();

        // Without a bonus, the bonus name and amount labels keep their previous text.
        if (curBonus != null)
        {
            var info = BalanceController.Instance.GetScienceBonus(curBonus.StaticID);
            BonusName.text = TextController.Instance.getText(info.Name);
            // The stored value is multiplied by 100 for the percent label.
            var bonus = curBonus.Value * 100;
            AddBonusLabel.text = "+" + bonus + " %";
        }

        UnlockCondition = BalanceController.Instance.getConditionInfo(curUpgrade.UnlockConditionID);

        var lvl = CapitalController.Instance.CheckBuildingLevel(UnlockCondition.CapitalBuildingID, 0, true);

        if (lvl >= UnlockCondition.CapitalBuildingLevel)
        {
            Unlocked = true;
            UpdateColors(true);
        }
        else
        {
            Unlocked = false;
            UpdateColors(false);
        }
    }

    public void PressUpgrade()
    {
        if (Unlocked)
        {
            var branch = BalanceController.Instance.GetWarBranch(ID);
            // Progress and price are looked up again at press time.
            var progress = branch.GetBranchProgress();

            var curUpgrade = branch.GetUpgradeByIndex(progress);

            var upgradeConditionId = curUpgrade.UpgradeConditionID;

            var conditionInfo = BalanceController.Instance.getConditionInfo(upgradeConditionId);

            if (Interface.Instance.HasEnoughRes(conditionInfo.DonateCurrency, ResourceType.Crystals))
                ServerController.Instance.UpgradeUnitScience(curUpgrade.UpgradeID);
        }
        else
        {
            // The BIG message window is cast to NeedBuildingWindow to pass the required building
            // and level.
            var window = (NeedBuildingWindow) Interface.Instance.GetMessageWindow(WarningWindowState.BIG);
            window.SetNeedBuilding(UnlockCondition.CapitalBuildingID, UnlockCondition.CapitalBuildingLevel);
            Interface.Instance.ShowMessageWindow(window);
        }
    }

    /// <summary>
    /// Sets the material of every Image in the card and its children to none or to the grey
    /// material. It also turns the first UIRotation found on or off to match.
    /// </summary>
    private void UpdateColors(bool available)
    {
        var imgs = GetComponentsInChildren<Image>();

        foreach (var componentsInChild in imgs)
            if (available)
                componentsInChild.material = null;
            else
                componentsInChild.material = Interface.Instance.GreyMaterial;

        var rot = GetComponentInChildren<UIRotation>();

        if (available)
            rot.enabled = true;
        else
            rot.enabled = false;
    }
}
