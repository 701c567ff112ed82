/*
 * Drives one upgrade card in the academy window. The window fills the card with a unit ID and
 * level through SetUnitType, then calls UpdateInfo to draw icon, level and stats, then
 * CheckAvaliable to decide which of the upgrade, closed and lock overlays shows. Clicks go to
 * AcademiaWindow.Instance, which decides between selecting the card and upgrading the unit, and
 * the window calls PlaySpinAnim once the server reports an upgrade. Stats and price come from
 * BalanceController, and availability also depends on a capital building's level from
 * CapitalController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AcademiaCard : HireCard
{
    public Image HeroIcon;
    public int ID;
    public int Level;
    public Text UnlockText;
    public Text FarAttackText;
    /// <summary>
    /// Set only by CheckAvaliable: true when the unit is opened, is not at its last level, and the
    /// required capital building exists at the required level. AcademiaWindow.SelectCard reads it
    /// to decide whether to highlight the card.
    /// </summary>
    public bool isAviable;
    public GameObject UpgradeButton;
    public GameObject ClosedButton;
    public GameObject LockObject;
    public int UnitType = 1;

    public void changeData()
    {
        AcademiaWindow.Instance.UpdateWindow();
    }

    public void Upgrade()
    {
        AcademiaWindow.Instance.PressUpgrade(ID, this);
    }

    /// <summary>
    /// Restarts the QuestSpin state from time 0 on layer 0, so each reported upgrade replays it
    /// from the beginning.
    /// </summary>
    public void PlaySpinAnim()
    {
        GetComponent<Animator>().Play("QuestSpin", 0, 0f);
    }

    /// <summary>
    /// Only stores the values; UpdateInfo and CheckAvaliable must be called afterwards to redraw
    /// the card.
    /// </summary>
    public void SetUnitType(int type, int UnitID, int UnitLevel)
    {
        UnitType = type;
        ID = UnitID;
        Level = UnitLevel;
    }

    public override void SetInfo(UnitInfo unit, int unitID, bool upgrade_card)
    {
        curType = unit.unitType;
        curUnitID = unitID;
        CardParameters parameters = GetComponent<CardParameters>();
        // Unit type 4 shows a reduced parameter set (1, 3, 4 and 5 instead of 1 to 7) and relabels
        // the range field as shot power.
        if (unit.unitType != 4)
        {
            List<int> enabledParameters = new List<int>() { 1, 2, 3, 4, 5, 6, 7 };
            parameters.EnableParameters(enabledParameters);
            FarAttackText.text = TextController.Instance.getText("Label_AttackRange");
        }
        else
        {
            List<int> enabledParameters = new List<int>() { 1, 3, 4, 5 };
            parameters.EnableParameters(enabledParameters);
            FarAttackText.text = TextController.Instance.getText("Shoot_Power");
        }
        typeName.text = TextController.Instance.getText(unit._Name);
        UpdateMainInfo(unit);
        // The price is the provision cost of the next level's upgrade condition. If that condition
        // is missing, the previous price text stays; at the last level the label is cleared.
        if (!unit.IsLastLevel())
        {
            ConditionInfo condition = BalanceController.Instance.getConditionInfo(unit.GetUnitLevel(unit.level + 1).upgrade_condition_id);
            if (condition != null)
            {
                PriceLabel.text = condition.Provision.ToString();
            }
        }
        else
        {
            PriceLabel.text = string.Empty;
        }
    }

    public void UpdateInfo()
    {
        HeroIcon.sprite = Storage.Instance.getUnitIco(ID, true);
        HeroIcon.SetNativeSize();
        LevelLabel.text = Level.ToString();
        // GetComponent<HireCard>() returns the first HireCard on this object; when that is this
        // card, the virtual call reaches the override above with upgrade_card set.
        UnitInfo info = BalanceController.Instance.UnitsList[ID];
        GetComponent<HireCard>().SetInfo(info, ID, true);
    }

    public void Close()
    {
        LogController.Log("Close", LogController.LogType.Info);
    }

    public void PressCard()
    {
        AcademiaWindow.Instance.SelectCard(ID);
    }

    public void CheckAvaliable()
    {
        if (ID > 0)
        {
            UnitInfo unit = BalanceController.Instance.GetUnitInfo(ID);
            bool opened = BalanceController.Instance.IsUnitOpened(ID);
            bool lastLevel = unit.IsLastLevel();
            Image background = GetComponent<Image>();
            // Reset first so that a card reused for another unit does not keep an earlier true
            // value.
            isAviable = false;
            if (opened)
            {
                UnitInfo.UnitLevelInfo nextLevel = unit.GetUnitLevel(unit.level + 1);
                ConditionInfo condition = BalanceController.Instance.getConditionInfo(nextLevel.upgrade_condition_id);
                CapitalBuilding building = CapitalController.Instance.GetBuilding(condition.CapitalBuildingID);
                bool built = building != null;
                if (built && !lastLevel)
                {
                    isAviable = building.Level >= condition.CapitalBuildingLevel;
                    if (isAviable)
                    {
                        // Grey materials are only removed on this path, so a pooled card that was
                        // greyed stays grey until a unit shown on it becomes available.
                        HeroIcon.material = null;
                        if (background)
                        {
                            background.material = null;
                        }
                    }
                }
                // Covers a missing building, a building level that is too low, and the last level.
                // The text names the required building and level, such as "Stable\nlvl 3", or
                // shows the last-level label instead.
                if (!built || !isAviable)
                {
                    CapitalBuildingInfo buildingInfo = BalanceController.Instance.GetCapitalBuilding(condition.CapitalBuildingID);
                    string buildingName = TextController.Instance.getText(buildingInfo._Name);
                    UnlockText.text = lastLevel
                        ? TextController.Instance.getText("Last_Level")
                        : buildingName + "\nlvl " + condition.CapitalBuildingLevel;
                    HeroIcon.material = Interface.Instance.GreyMaterial;
                    if (background)
                    {
                        background.material = Interface.Instance.GreyMaterial;
                    }
                }
            }
            // For ID > 0 exactly one overlay ends up active: lock when unopened, closed when
            // opened but unavailable, and upgrade when available.
            ClosedButton.SetActive(opened && !isAviable);
            LockObject.SetActive(!opened);
            UpgradeButton.SetActive(isAviable);
        }
    }
}
