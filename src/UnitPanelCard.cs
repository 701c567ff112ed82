using UnityEngine;
using UnityEngine.UI;

// Card of one unit type on the battle unit panel.
public class UnitPanelCard : MonoBehaviour
{
    public int UnitID;
    public int Cost;
    public Image Icon;
    public Text CostText;
    public Text CountText;
    public GameObject ActiveMark;
    public Button CardButton;

    public void Initialize(int unitID, int cost)
    {
        UnitID = unitID;
        Cost = cost;
        Icon.sprite = BattleStorage.Instance.GetIconImage(unitID);
        CostText.text = string.Empty + cost;
    }

    // count < 0: the battle does not limit this unit's squads.
    public void Refresh(int count, bool available, bool active)
    {
        CountText.gameObject.SetActive(count >= 0);
        CountText.text = string.Empty + count;
        Icon.color = available ? Color.white : Color.gray;
        ActiveMark.SetActive(active);
    }

    public void Press()
    {
        UnitPanel.Instance.PressCard(this);
    }
}
