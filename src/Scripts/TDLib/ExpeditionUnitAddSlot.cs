/*
 * Picker card for a unit type. It shows how many units remain unplaced and their command point
 * cost, and opens the count slider when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionUnitAddSlot : ExpeditionUnitBase
{
    [SerializeField] private Text unitInfo;
    [SerializeField] private ExpeditionAddPanel expeditionAdd;
    private int unitID;

    public override void SetUnit(int ID)
    {
        base.SetUnit(ID);
        unitID = ID;
        // Remaining units are the owned count minus those already in the window's slots.
        unitCount.text = (Player.TypedUserUnits[ID] - ExpeditionController.UnitsAlreadyUsedCount(ID)).ToString();    
        unitInfo.text = MutableString.Start.Add("Очков командования:").Add(BalanceController.Instance.GetUnitInfo(ID).command_points).Build();
    }

    public override void PressOnCard()
    {
        expeditionAdd.OpenSlider(unitID);
    }
}
