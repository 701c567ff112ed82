/*
 * Shows one premium unit card in the embassy window. UpdateInfo looks up the unit by ID and sets
 * the icon by UnitType. A press sends that unit to EmbassyWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmbassyCard : MonoBehaviour
{

	public Image HeroIcon;
	public int ID;
	public Text CountLabel;
	UnitInfo CurrentUnit;

	public int UnitType = 1;

	void Start()
	{

	}

	void Update()
	{

	}

	public void SetUnitType(int type)
	{
		UnitType = type;
	}

	/// <summary>
	/// The unit comes from ID while the icon comes from UnitType, so the two are chosen separately.
	/// </summary>
	public void UpdateInfo()
	{
		CurrentUnit = BalanceController.Instance.GetPremiumUnit(ID);
		HeroIcon.sprite = Storage.Instance.getUnitIco(UnitType, true);
		HeroIcon.SetNativeSize();
	}

	public void PressCard()
	{
		// The press is ignored when no premium unit exists for this ID.
		if (CurrentUnit != null)
		{
			EmbassyWindow.Instance.SelectCard(CurrentUnit);
		}
	}
}
