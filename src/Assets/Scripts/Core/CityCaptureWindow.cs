/*
 * Shows the capture offer for MainController's current city: its reward, description, difficulty
 * stars and whether capture is allowed. PressCapture routes either to a confirmation dialog or to
 * ToBattle, which checks army strength before starting the capture.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityCaptureWindow : MonoBehaviour {
public Text RewardGold;
public Text RewardPremium;
public Text RewardExp;
public Text RewardMagicDust;
public Text GoldPerHour;
public Text GoldCost;
public Text CityName;
public Text CityDescription;
public SpriteBar StarDifficulty;

public ImageSwitcher CityPanel;
public GameObject CaptureButton;
/// <summary>
/// Set by UpdateWindow and read by PressCapture.
/// </summary>
bool CanCaptureCity;

public static CityCaptureWindow Instance;

void Awake()
{
	Instance = this;
}
void OnEnable()
{
	UpdateWindow();
}
private void UpdateWindow()
{
	CityBalance city = MainController.Instance.CurrentCity;
	RewardInfo reward = BalanceController.Instance.getRewardInfo(city.CaptureRewardID);
	// When no reward record exists, the reward labels keep their previous text.
	if(reward != null)
	{
		RewardGold.text = string.Empty + reward.Gold;
		RewardPremium.text = string.Empty + reward.DonateCurrency;
		RewardExp.text = string.Empty + reward.Exp;
		RewardMagicDust.text = string.Empty + reward.MagicDust;
		GoldPerHour.text = string.Empty + reward.TaxBonusGold;
	} 
	if (city != null) {
		CityName.text = TextController.Instance.getText(city._Name, false);
		CityDescription.text = TextController.Instance.getText(city._Desc,CityDescription);
		// City type is one-based, while the switcher index is zero-based.
		CityPanel.SetActive(city.Type-1);
		
		bool canCapture = false;
		// A city with a prerequisite can be captured only once that city is captured; a city
		// without one is always open.
		if(city.ConditionCityID > 0)
		{
			CityBalance previous = BalanceController.Instance.GetCityBalance(city.ConditionCityID);
			
			if(previous.Captured > 0)
			{
				canCapture = true;
			}
		}else 
		{
			canCapture = true;
		}
		CanCaptureCity = canCapture;
		if(canCapture)
		{
			Image icon = CaptureButton.GetComponent<Image>();
			icon.material = null;
		}else 
		{
			Image icon = CaptureButton.GetComponent<Image>();
			icon.material = Interface.Instance.GreyMaterial;
		}


	}

	int max_capture = OnlineBuffer.Instance.MaxCapturedCity;
	// Difficulty grows with how far the city ID is past the highest captured one. For example,
	// with a highest capture of 5, city 7 gives a diff of 2 and 4 stars. Cities at or below it get
	// 2 stars, and 6 is the maximum.
	int diff = city.ID - max_capture;
	int dificluty = 1;
	if(diff <= 0)
	{
		dificluty = 2;
	}else if(diff <= 1)
	{
		dificluty = 3;
	}else if(diff <= 2)
	{
		dificluty = 4;
	}else if(diff <= 3)
	{
		dificluty = 5;
	}else 
	{
		dificluty = 6;
	}
	StarDifficulty.SetProgress(dificluty);
		
}
public void Close()
{
	Debug.Log("Close Capture Window");
	Interface.Instance.CloseCityCapture();
}
public void PressCapture()
{
	if (CanCaptureCity) {
		CityBalance city = MainController.Instance.CurrentCity;
		int lastIslandCity = BalanceController.Instance.GetLastIslandCity ();
		// The last island city asks for confirmation first; the dialog's Confirm calls ToBattle.
		if (lastIslandCity == city.ID) {
			Debug.Log ("Show confirm dialog");
			string message = TextController.Instance.getText ("Island_Confirm", false);
			Interface.Instance.ShowMessageWindow (MsgType.DIALOG_WITH_NO, message);
		} else {
			ToBattle ();
		}
	} else {
		Debug.Log ("Capture previous city first");
	}


}
public void ToBattle()
{
	bool can_capture_city = true;
	// During the tutorial the army check is skipped. Otherwise the ready army's cost must be at
	// least the city's MaxCommandPoints.
	if (!TutorialEngine.InProgress) {
		int army_cost = Player.Instance.GetReadyArmyCost ();
		CityBalance city = MainController.Instance.CurrentCity;
		if (army_cost < city.MaxCommandPoints) {
			can_capture_city = false;
		}
		Debug.Log ("Army Cost:"+army_cost);
		Debug.Log ("City Points:"+city.MaxCommandPoints);
	}
	
	if (can_capture_city) {
		Interface.Instance.CloseCityCapture ();
		MainController.Instance.StartCityCapture ();
	} else {
		string message = TextController.Instance.getText ("msg.difficult_city", false);
		Interface.Instance.ShowMessageWindow (MsgType.DIFFICULT_CITY, message);
		Debug.Log ("This city too difficult for you");
	}
}
}
