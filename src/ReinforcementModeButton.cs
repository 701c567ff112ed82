using UnityEngine;
using UnityEngine.UI;

// Switches how reinforcements act in battle: Optimal (they pick their target) or Rush (they run to the flag).
public class ReinforcementModeButton : MonoBehaviour
{
    public static ReinforcementModeButton Instance;

    public Image ButtonImage;
    public Sprite OptimalSprite;
    public Sprite RushSprite;

    void Awake()
    {
        Instance = this;
    }

    public void SwitchMode()
    {
        BattleInterface.Instance.SwitchReinforcementMode();
        ButtonImage.sprite = BattleInterface.Instance.reinforcementMode == BattleInterface.ReinforcementModes.Rush ? RushSprite : OptimalSprite;
    }
}
