/*
 * Shared base for expedition cards. It fills the icon and localized name from a unit ID and swaps
 * the background sprite to match the slot state.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ExpeditionUnitBase : MonoBehaviour
{
    [SerializeField] protected ExpeditionSlotState curSlotState;
    [SerializeField] protected Image unitIco;
    [SerializeField] protected Text unitName;
    [SerializeField] protected Text unitCount;
    [SerializeField] private Image unitBG;

    protected bool isBigCard;

    public abstract void PressOnCard();

    public virtual void SetUnit(int ID)
    {
        // Negative IDs, such as the empty-slot -1, leave the icon and name unchanged.
        if (ID < 0)
        {
            return;
        }
        unitIco.sprite = Storage.Instance.getUnitIco(ID);
        unitName.text = TextController.Instance.getText(BalanceController.Instance.GetUnitInfo(ID)._Name);
    }

    public virtual void SetSlot(ExpeditionSlotState state)
    {
        // Subclasses read curSlotState in Update to detect the delete view.
        curSlotState = state;
        unitBG.sprite = ExpeditionController.Instance.GetSlotCard(state);
    }
}
