/*
 * One commander slot of the new-expedition window, switching between add, filled, delete-confirm
 * and locked views. The add button asks the window to open the commander picker for this slot's
 * sibling index. The picked commander comes back through SetData. The remove button takes the
 * commander out of the window's list and empties the slot.
 */
using UnityEngine;

public class ExpeditionCommanderSlot : ExpeditionUnitBase, IExpeditionSlot {


    [SerializeField] private GameObject addToSlot;
    [SerializeField] private GameObject removeFromSlot;
    [SerializeField] private GameObject unitContainer;
    [SerializeField] private GameObject lockGameObject;

    private int commanderID = -1;

    public int CommanderID
    {
        get
        {
            return commanderID;
        }
    }

    public override void PressOnCard()
    {
        // Pressing a filled card shows the remove button; Update cancels this on any other click.
        SetSlot(ExpeditionSlotState.DELETE);
    }

    public void PressAdd()
    {
        // The sibling index is the slot number that NewExpeditionWindow uses to index
        // commanderSlots.
        ExpeditionController.NewExpedition.AcrivateAddPanel(transform.GetSiblingIndex(), false);
    }

    public void PressRemove()
    {
        // Each commander takes one list entry, so only one entry is removed.
        ExpeditionController.NewExpedition.ClearSlot(commanderID, 1, false);
        SetData(-1, 0);
    }

    public override void SetSlot(ExpeditionSlotState state)
    {
        base.SetSlot(state);
        addToSlot.SetActiveSafe(state == ExpeditionSlotState.ADD);
        unitContainer.SetActiveSafe(state == ExpeditionSlotState.UNIT || state == ExpeditionSlotState.DELETE);
        removeFromSlot.SetActiveSafe(state == ExpeditionSlotState.DELETE);
        lockGameObject.SetActiveSafe(state == ExpeditionSlotState.CLOSED);
    }

    private void Update()
    {
        // A left click anywhere except the remove button takes the delete view back to the filled
        // view.
        if (Input.GetMouseButtonDown(0) && !removeFromSlot.IsCurUIPressed() && curSlotState == ExpeditionSlotState.DELETE)
        {
            SetSlot(ExpeditionSlotState.UNIT);
        }
    }
    public void SetData(int unitID, int count)
    {
        // count is ignored. An ID of -1 switches to the add view, and the old label and icon stay
        // set but are hidden with the container.
        commanderID = unitID;
        if (commanderID != -1)
        {
            StaticClasses.ExpeditionCommander commanderInfo = StaticData.Instance.Get.GetExpeditionCommander(unitID);
            unitName.text = TextController.Instance.getText(ExpeditionController.GenerateCommanderLabel(unitID, commanderInfo.rank_id));
            // Icons are looked up by rank, with rank 1 using the first sprite.
            unitIco.sprite = ExpeditionController.Instance.GetCommanderIco(commanderInfo.rank_id);
            unitCount.text = string.Empty;
        }
        SetSlot(commanderID == -1 ? ExpeditionSlotState.ADD : ExpeditionSlotState.UNIT);
    }
}
