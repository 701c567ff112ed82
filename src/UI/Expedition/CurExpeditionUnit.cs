/*
 * Shows one expedition slot card. SetUnitData sizes its HP bar to the slot's total expedition
 * value, then SetHP is called on each card in turn with the same ref iterator result. That result
 * holds how much damage earlier dead slots absorbed and whether a bar is already shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurExpeditionUnit : ExpeditionUnitBase 
{
    private int curUnit = 0;
    private int unitInSlotCount = 0;
    private int unitsExpeditionVal = 0;

    [SerializeField] 
    private Slider hpLine;
    [SerializeField]
    private GameObject labelDied;

    public void SetUnitData(int unitID, int unitCount, int unitLevel, int unitBonus, float expValBonus)
    {
        if (unitID != curUnit)
        {
            curUnit = unitID;
            SetUnit(curUnit);
        }
        UnitInfo unitInfo = BalanceController.Instance.GetUnitInfo(unitID);
        float expVal = unitInfo.GetUnitLevel(unitLevel).expeditionValue;
        int allBonus = (int)(unitBonus * expVal);
        int expVal2 = (int)(expVal + expVal *  expValBonus);
        // Value of one unit. Example: expVal 10 and expValBonus 0.5 give expVal2 15, unitBonus 2
        // gives allBonus 20, and squad count 3 gives 3*15+20=65.
        unitsExpeditionVal = unitInfo.squad_units_count * expVal2 + allBonus;
		this.gameObject.SetActiveSafe(true);
        unitInSlotCount = unitCount;
        this.unitCount.text = unitCount.ToString();
        hpLine.maxValue = unitInSlotCount * unitsExpeditionVal;
    }

    public void Deact()
    {
		this.gameObject.SetActiveSafe(false);
    }

    public void SetHP(int expeditionVal, ref CurExpeditionWindow.UnitCardsIteratorRes iteratorRes)
    {
        hpLine.gameObject.SetActiveSafe(false);
        labelDied.SetActiveSafe(false);
        unitIco.color = ExpeditionController.Instance.GetColor(false);

        // Damage already absorbed by earlier dead slots is excluded. Example: max 130,
        // expeditionVal 200 and prev 100 leave 30.
        int hpSlotLeft = (int)hpLine.maxValue - (expeditionVal - iteratorRes.prevUnitsExpeditionHP);
        bool isSlotAlive = hpSlotLeft > 0;

        SetSlot(isSlotAlive ? ExpeditionSlotState.BUSY : ExpeditionSlotState.DIED);
        // Rounds up, so 30 left of 65 per unit shows 1.
        unitCount.text = (isSlotAlive ? Mathf.CeilToInt((float)hpSlotLeft / unitsExpeditionVal) : 0).ToString();

        // Only the first active living card shows a bar, and only cards up to it add to
        // prevUnitsExpeditionHP.
        if (!this.gameObject.activeSelf || iteratorRes.isHPBarActive)
        {
            return;
        }

        if (isSlotAlive)
        {
            hpLine.gameObject.SetActiveSafe(true);
            hpLine.value = hpSlotLeft; 
            iteratorRes.isHPBarActive = true;
        }
        else
        {
            iteratorRes.prevUnitsExpeditionHP += (int)hpLine.maxValue;
            labelDied.SetActiveSafe(true);
            unitIco.color = ExpeditionController.Instance.GetColor(true);
        }
    }

    public override void PressOnCard()
    {
    }
}
