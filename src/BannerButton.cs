using UnityEngine;

// Collider of a squad banner tapped to cast the selected squad-targeted spell on that squad.
public class BannerButton : MonoBehaviour
{
    public void ButtonPressed()
    {
        BannerBehaviour banner = GetComponentInParent<BannerBehaviour>();
        foreach (Squad squad in BattleController.Instance.AllSquads)
        {
            if (squad != null && squad.Banner == banner)
            {
                squad.SquadButtonPressed();
                return;
            }
        }
    }
}
