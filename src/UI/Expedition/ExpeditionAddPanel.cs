/*
 * Lists the unit types the player can still add to a new expedition, with a slider opened per unit
 * and a label for command points per slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionAddPanel : MonoBehaviour, IExpeditionAddPanel
{
    [SerializeField]
    private ExpeditionUnitAddSlot[] expeditionUnits;
    [SerializeField]
    private ExpeditionSliderPanel expeditionSlider;
    [SerializeField]
    private Text commandPointLimit;

    private int curSlot;

    public void ActivatePanel()
    {
        UpdateAwailUnits();
        gameObject.SetActiveSafe(true);
        expeditionSlider.CloseSlider();
        commandPointLimit.text = TextController.SymbolReplacer('x', ExpeditionController.SlotComandPoints.ToString(), TextController.Instance.getText("Label_Points_PerSlot"));
    }

	public GameObject GetPanelGO()
	{
		return gameObject;
	}

    public void OpenSlider(int unitID)
    {
        expeditionSlider.OpenSlider(unitID);
    }

    private void UpdateAwailUnits()
    {
        // Card i stands for unit ID i + 1 and is visible only for IDs below 25 that the player
        // owns and that still have units unused in the new expedition; owned units are set even
        // when hidden.
        for (int i = 0; i < expeditionUnits.Length; i++)
        {
            int unitID = i + 1;
            bool isAwail = unitID < 25 && Player.TypedUserUnits.ContainsKey(unitID);
            expeditionUnits[i].gameObject.SetActiveSafe(isAwail && !ExpeditionController.NewExpedition.IsAllUnitsUsed(unitID));
            if (isAwail)
                expeditionUnits[i].SetUnit(unitID);
        }
    }
}
