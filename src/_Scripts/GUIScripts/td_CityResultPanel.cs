/*
 * Shows the localized name of the city whose balance data matches the given ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityResultPanel : MonoBehaviour {

    public Text CityNameLabel;

    // Use this for initialization
    void Start () {
		
	}
	
	public void UpdateInfo(int CityID)
    { 
        CityBalance balance = BalanceController.Instance.GetCityBalance(CityID);
        CityNameLabel.text = TextController.Instance.getText(balance._Name, false);
    }
}
