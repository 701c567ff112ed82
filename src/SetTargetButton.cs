using UnityEngine;

// Battle button that enters the set-target mode (a squad of the player is sent at a chosen enemy squad).
public class SetTargetButton : MonoBehaviour
{
    public void ButtonPressed()
    {
        BattleInterface.Instance.SetTargetModeButton();
    }
}
