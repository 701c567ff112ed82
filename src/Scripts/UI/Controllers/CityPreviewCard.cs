/*
 * Shows a capital building's localized name, looked up by the inspector-set BuildingID, and a
 * localized next-level line in which SymbolReplacer puts next_level in place of 'x'.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityPreviewCard : MonoBehaviour
{
    public Text BuildingName;

    public Text LevelLabel;

    public int BuildingID;

    public Image Icon;

    public void UpdateInfo(int next_level)
    {
        CapitalBuildingInfo obj = BalanceController.Instance.GetCapitalBuilding(this.BuildingID);

        this.BuildingName.text = TextController.Instance.getText(obj._Name);
        
        string ToNextLevel = TextController.Instance.getText("ToNextLevel");

        ToNextLevel = TextController.SymbolReplacer('x', next_level.ToString(), ToNextLevel);
        this.LevelLabel.text = ToNextLevel;
    }

}
