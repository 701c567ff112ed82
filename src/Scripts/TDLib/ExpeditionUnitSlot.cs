/*
 * One unit slot of the new-expedition window, holding a unit ID and a count, with -1 meaning
 * empty. The add button asks the window to open the unit picker for this slot's sibling index. The
 * remove button takes this slot's units out of the window's list before emptying the slot.
 */
using UnityEngine;

public class ExpeditionUnitSlot : ExpeditionUnitBase, IExpeditionSlot {


    [SerializeField] private GameObject addToSlot;
    [SerializeField] private GameObject removeFromSlot;
    [SerializeField] private GameObject unitContainer;

    private int unitInSlotCount;
    private int curUnit = -1;

    public int UnitID
    {
        get
        {
            return curUnit;
        }
    }

    public override void PressOnCard()
    {
        // Pressing a filled card shows the remove button; Update cancels this on any other click.
        SetSlot(ExpeditionSlotState.DELETE);
    }

    public void PressAdd()
    {
        // The sibling index is the slot number that NewExpeditionWindow uses to index unitSlots.
        ExpeditionController.NewExpedition.AcrivateAddPanel(transform.GetSiblingIndex(), true);
    }

    public void PressRemove()
    {
        // Removes unitInSlotCount copies, matching how many SetToSlot added.
        ExpeditionController.NewExpedition.ClearSlot(curUnit, unitInSlotCount, true);
        SetData(-1, 0);
    }

    public int GetUnitsCount(int id)
    {
        // Gives the count only when this slot holds that unit, so summing over all slots gives the
        // total placed.
        return curUnit == id ? unitInSlotCount : 0;
    }

    public override void SetSlot(ExpeditionSlotState state)
    {
        base.SetSlot(state);
        addToSlot.SetActiveSafe(state == ExpeditionSlotState.ADD);
        unitContainer.SetActiveSafe(state == ExpeditionSlotState.UNIT || state == ExpeditionSlotState.DELETE);
        removeFromSlot.SetActiveSafe(state == ExpeditionSlotState.DELETE);
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && !removeFromSlot.IsCurUIPressed() && curSlotState == ExpeditionSlotState.DELETE)
        {
            SetSlot(ExpeditionSlotState.UNIT);
        }
    }
    public void SetData(int unitID, int count)
    {
        curUnit = unitID;
        unitInSlotCount = count;
        unitCount.text = unitInSlotCount.ToString();
        // SetUnit ignores -1, so clearing leaves the old icon and name in place, hidden with the
        // container.
        SetUnit(curUnit);
        SetSlot(unitID == -1 ? ExpeditionSlotState.ADD : ExpeditionSlotState.UNIT);
    }
}
