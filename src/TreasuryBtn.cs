using UnityEngine;

/// <summary>
/// Treasury building button in the capital map.
/// </summary>
public class TreasuryBtn : MonoBehaviour 
{
    [SerializeField]
    private GameObject btnGraphicsGO;       // Indicators of the taxes reward.
    private CapitalBuilding treasuryBuilding;

    /// <summary>
    /// Open Treasury menu.
    /// </summary>
    public void OpenWindow()
    {
        // 13 is the building ID this script treats as the treasury.
        CapitalMap.Instance.OpenBuilding(13);
    }

    private void Update()
    {
        treasuryBuilding = CapitalController.Instance.GetBuilding(13);

        // Turn on / off the graphics depending of the taxes reward and the time.
        if (treasuryBuilding != null && (treasuryBuilding.UpgradeTime == 0 || treasuryBuilding.Level > 0) && (MainController.goldTax > 0 || MainController.prodTax > 0))
        {
            // Shown only when some gold or production tax is pending and more than
            // TAX_MIN_TIME_PAST has passed since the last collection. It is checked every frame.
            int timePassed = TimeController.ServerTime - Player.LastTaxTime;
            if (timePassed > BalanceController.TAX_MIN_TIME_PAST)  
                btnGraphicsGO.SetActive(true);
            else
                btnGraphicsGO.SetActive(false);
        }
        else
        {
            btnGraphicsGO.SetActive(false);
        }
    }
}
