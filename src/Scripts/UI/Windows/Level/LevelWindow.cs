/*
 * When the level-up window is enabled, sends a "Level_Up" analytics event with the player's level
 * and plays a sound. It then shows the gold reward and level from the balance data for that level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LevelWindow : MonoBehaviour
{
    public Text GoldLabel;
    public Text LevelLabel;
    public GameObject CardRoot;

    [SerializeField] private SoundData sound;

    private void OnEnable()
    {
        var levelInfo = BalanceController.Instance.GetLevel(Player.Level);

        GameAnalityc.SendEvent("Level_Up", new Dictionary<string, object>
        {
            {"level", Player.Level}
        });

        UISound.PlaySoundData(sound);

        // The analytics event and sound happen even when no level data exists; only the labels are
        // skipped then.
        if (levelInfo != null)
        {
            GoldLabel.text = levelInfo.GoldReward.ToString();
            LevelLabel.text = levelInfo.Level.ToString();
        }
    }

    public void Close()
    {
        Interface.Instance.CloseLevelWindow();
    }
}
