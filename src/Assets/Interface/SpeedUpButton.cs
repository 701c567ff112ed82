using UnityEngine;
using TMPro;

/// <summary>
/// Класс, управляющий кнопкой ускорения строительства
/// </summary>
public class SpeedUpButton : MonoBehaviour {
    [SerializeField]
    private TextMeshPro speedUpType;
    [SerializeField]
    private CapitalBuildingObject capitalBuildingObject;

    private bool isAD;

    /// <summary>
    /// Проинициализировать кнопку
    /// </summary>
    /// <param name="isAdReward">Является ли кнопка рекламной</param>
    public void SetSpeedUp(bool isAdReward){
        // The ad option is turned off while a tutorial is active, so tutorial steps never wait on
        // an ad.
        isAD = isAdReward && !TutorialEngine.Instance.IsTutorActiveNow();
        speedUpType.text = TextController.Instance.getText(isAD ? "Label_AdReward" : "Label_Free", false);
    }

    /// <summary>
    /// При нажатии на кнопку
    /// </summary>
    private void OnMouseUp()
    {
        // Releases are ignored during multi-touch, after the map was scrolled, or while build
        // buttons are open, so drags and pinches do not trigger a speed-up.
        if(Input.touchCount < 2 && !CapitalMap.Instance.IsScrolled() && !CapitalMap.OpenBuildButtons)
        {
            if (isAD)
            {
                // The speed-up is applied only from the callback that runs after the ad.
                AdController.ShowAD(() => { Press(true); });
            }
            else
            {
                Press(false);
            }
        }
    }

    /// <summary>
    /// Ускорить строительство (как реквардом или нет)
    /// </summary>
    /// <param name="byAD">Ускорить, как реквард?</param>
    public void Press(bool byAD){
        capitalBuildingObject.SpeedUp(byAD);
    }
}
