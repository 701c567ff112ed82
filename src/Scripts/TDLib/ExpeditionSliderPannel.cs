/*
 * Slider dialog for choosing how many of a unit go into the pressed slot. OpenSlider caps the
 * maximum both by the units still free and by command points. SetUnits passes the choice to the
 * new-expedition window, or just closes when the choice is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionSliderPanel : MonoBehaviour
{

    [SerializeField] private Image unitIco;
    [SerializeField] private Text maxVal;
    [SerializeField] private Text curVal;
    [SerializeField] private Slider slider;

	private int curUnitID;
	private int curUnitsVal;

    public void OpenSlider(int unitID)
    {
        curUnitID = unitID;
        unitIco.sprite = Storage.Instance.getUnitIco(unitID);
        gameObject.SetActiveSafe(true);

        int potentialUnitsAmount = Player.TypedUserUnits[unitID] - ExpeditionController.UnitsAlreadyUsedCount(unitID);
        int commandPointsByUnit = BalanceController.Instance.GetUnitInfo(unitID).command_points;
        // Integer division: 50 points left at 12 per unit allows 4. With 6 units free, Clamp(6, 0,
        // 4) gives 4, and a negative free count becomes 0.
        int unitBasedOnCP = ExpeditionController.SlotComandPoints / commandPointsByUnit;
        int freeUnits = Mathf.Clamp(potentialUnitsAmount, 0, unitBasedOnCP);

        slider.maxValue = freeUnits;
        // Resets the selection to zero each time the slider opens.
        OnSliderChange(0);
		maxVal.text = freeUnits.ToString();
    }

    public void CloseSlider(){
        gameObject.SetActiveSafe(false);
    }

    public void SetUnits(){
		if (curUnitsVal == 0) {
			CloseSlider ();
			return;
		}
		ExpeditionController.NewExpedition.SetToSlot(curUnitID, curUnitsVal);
	}

	public void OnSliderChange(float val){
		// The value is truncated to a whole count and written back, so the handle snaps to it.
		curUnitsVal = (int)val;
        slider.value = curUnitsVal;
        curVal.text = curUnitsVal.ToString();
	}
}
