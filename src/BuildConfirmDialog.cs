/*
 * Fills a build confirmation panel. SetCost writes the gold and donate prices as text.
 * SetBuildingID copies the big building icon's sprite, native size and local position from
 * Storage. SetRewardIndex switches the resource image and shows or hides the per-hour label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildConfirmDialog : MonoBehaviour {
    public Image priceImage;
    public Text buildName;
    public Image buildIco;
    public Text costDonate;
    public Text costGold;
    public Text revardLabel;
    public Text PerHourLabel;
    public ImageSwitcher ResourceSwitch;

    public void SetCost(int gold,int donate){
        costDonate.text = "" + donate;
        costGold.text="" + gold;
    }

    public void SetBuildingID(int ID)
    {
        GameObject tmpBuilding=Storage.Instance.GetCityBuildingIconBig(ID);

        buildIco.sprite = tmpBuilding.GetComponent<Image>().sprite;
        buildIco.SetNativeSize();
        buildIco.transform.localPosition = tmpBuilding.transform.localPosition;
    }

    public void SetRewardIndex(int id, bool perhour)
    {
        ResourceSwitch.SetActive(id);
        PerHourLabel.gameObject.SetActive(perhour);
    }
}
