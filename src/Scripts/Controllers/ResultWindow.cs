/*
 * The defeat screen. When shown, it places the OK button and shows a details button only if there
 * is squad data for battle statistics. It then plays the loss sound and switches to the result
 * panel for the current battle type, filling it with the quest group, the city, or the enemy name
 * and league. Battle types not listed leave the panel unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class LooseWindow : MonoBehaviour
{
    public SwitchPanel ResultPanel;
    public QuestResultPanel QuestPanel;
    public CityResultPanel CityPanel;
    public LeagueResultPanel LeaguePanel;
    public ClanWarResultPanel ClanWarPanel;
    public RushResultPanel RushPanel;

    public GameObject detailBtnGO;
    public RectTransform okBtn;
    public float okBtnOffset;

    [SerializeField]
    private SoundData looseSound;

    public void ShowBattleStatistics()
    {
        Interface.Instance.OpenBattleStatisticsWindow();
    }

    private void OnEnable()
    {
        // With squad data, the OK button is shifted by okBtnOffset to make room for the details
        // button; otherwise it is centred at x 0.
        if (BattleDataController.Instance.MyTypedSquadData.Count > 0)
        {
            okBtn.anchoredPosition = new Vector2(okBtnOffset, okBtn.anchoredPosition.y);
            detailBtnGO.SetActive(true);
        }
        else
        {
            okBtn.anchoredPosition = new Vector2(0, okBtn.anchoredPosition.y);
            detailBtnGO.SetActive(false);
        }

        UISound.PlaySoundData(looseSound);

        if (MainController.CurrentBattleType == BattleType.Quest)
        {
            Quest questInfo = MainController.Instance.CurrentQuest;

            // The quest panel is filled only when a quest is set, but it is selected either way.
            if (questInfo != null)
            {
                QuestPanel.UpdateInfo(questInfo.QuestGroupID);
            }

            ResultPanel.SetActive((int)ResultPanelIndex.Quest);
        }
        else if (MainController.CurrentBattleType == BattleType.CityCapture)
        {
            CityBalance cInfo = MainController.Instance.CurrentCity;

            this.CityPanel.UpdateInfo(cInfo.ID);

            ResultPanel.SetActive((int)ResultPanelIndex.City);
        }
        else if (MainController.CurrentBattleType == BattleType.PVP)
        {
            LeaguePanel.UpdateInfo(OnlineBuffer.Instance.CurrentEnemy._Name, Player.LeagueID);

            ResultPanel.SetActive((int)ResultPanelIndex.League);
        }
        else if (MainController.CurrentBattleType == BattleType.ClanWar)
        {
            ClanWarPanel.UpdateInfo(OnlineBuffer.Instance.CurrentEnemy._Name);

            ResultPanel.SetActive((int)ResultPanelIndex.ClanWar);
        }
        else if (MainController.CurrentBattleType == BattleType.Raid)
        {
            RushPanel.UpdateInfo(OnlineBuffer.Instance.CurrentEnemy._Name, Player.LeagueID);

            ResultPanel.SetActive((int)ResultPanelIndex.Rush);
        }
    }

    public void Close()
    {
        Interface.Instance.CloseLoseWindow();
    }



}
