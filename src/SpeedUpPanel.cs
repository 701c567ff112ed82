/*
 * Shows the panel for a free finish, or for an ad finish when AdController reports a cached ad,
 * and tells its button which kind applies.
 */
using UnityEngine;

public class SpeedUpPanel : MonoBehaviour
{
    [SerializeField]
    private SpeedUpButton speedUpButton;

    public void SetPanelState(bool isActive, bool isAD, CapitalBuildingObject capitalBuilding)
    {
        gameObject.SetActive(isActive || (isAD && AdController.CheckADInCache()));
        if (speedUpButton == null)
        {
            speedUpButton = GetComponentInChildren<SpeedUpButton>();
        }
        if (speedUpButton != null)
        {
            speedUpButton.SetSpeedUp(isAD);
        }
    }
}
