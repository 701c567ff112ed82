/*
 * Shows the name of the capital building with BuildingID and a required level. For example,
 * need_level 5 gives the number 5, a space, then the localized level label.
 */
using UnityEngine;
using UnityEngine.UI;


public class BuildingRequestCard : MonoBehaviour
{

    public Text BuildingName;
    public Text LevelLabel;
    public int BuildingID;
    public Image Icon;


    public void UpdateInfo(int need_level)
    {
        CapitalBuildingInfo b = BalanceController.Instance.GetCapitalBuilding((int)BuildingID);
        BuildingName.text = TextController.Instance.getText(b._Name);

        string level = TextController.Instance.getText("Label_Level");

        LevelLabel.text = string.Empty + need_level + " " + level;
    }


}
