using UnityEngine;
using UnityEngine.UI;

// Reinforcement slot of the defence editor: the unit that joins the defence as the Order-th reinforcement.
public class DefenceReinforcementSlot : MonoBehaviour
{
    public int UnitID;
    public int Order;
    public Image Icon;
    public Button SlotButton;

    void Start()
    {
        SlotButton.onClick.AddListener(Press);
    }

    public void Press()
    {
        DefenceReinforcementPanel.Instance.SlotPressed(this);
    }

    public void Show(int unitID)
    {
        UnitID = unitID;
        Icon.gameObject.SetActive(unitID > 0);
        if (unitID > 0)
        {
            Icon.sprite = BattleStorage.Instance.GetIconImage(unitID);
        }
    }
}
