/*
 * The victory screen. On enable it plays the win sound, fills the reward labels for the current
 * battle type, and picks which reward rows ResourceSwitch shows and which result panel appears.
 * Quest and city rewards come from balance data; league, clan-war and raid gains are the
 * difference between current Player totals and values recorded in MainController. Auto victories
 * show a localized label instead of the enemy name. Close hides the window and, after an island's
 * last city is captured, raises message window 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VictoryWindow : MonoBehaviour
{
    //res
    public Text GoldLabel;
    public Text CrystalLabel;
    public Text ReputationLabel;
    public Text ProvisionLabel;
    public Text CommandPointsLabel;
    public Text ExpLabel;
    public Text RushLabel;

    public SwitchPanel ResultPanel;
    //reward
    public SwitchList ResourceSwitch;

    public QuestResultPanel QuestPanel;
    public CityResultPanel CityPanel;
    public LeagueResultPanel LeaguePanel;
    public ClanWarResultPanel ClanWarPanel;
    public RushResultPanel RushPanel;

    [SerializeField]
    private SoundData winSound;

    public void ShowBattleStatistics()
    {
        Interface.Instance.OpenBattleStatisticsWindow();
    }

    private void OnEnable()
    {
        UISound.PlaySoundData(winSound);

        if (MainController.CurrentBattleType == BattleType.Quest)
        {
            Quest questInfo =  MainController.Instance.CurrentQuest;

            if(questInfo!=null)
            {
                GoldLabel.text = string.Empty + questInfo.RewardGold;
                ProvisionLabel.text = string.Empty + questInfo.RewardCrystal;
                ReputationLabel.text = string.Empty + questInfo.ReputationBonus;

                RewardInfo rInfo = BalanceController.Instance.getRewardInfo(questInfo.RewardID);

                CommandPointsLabel.text = string.Empty + rInfo.MagicDust;

                // Rows 3 and 4 are always shown for quests, with 2 added when crystals are
                // rewarded and 0 when gold is; for example, crystal 10 and gold 0 gives 3, 4, 2.
                List<int> IDlist = new List<int> { 3, 4 };

                if (questInfo.RewardCrystal > 0)
                    IDlist.Add(2);

                if (questInfo.RewardGold > 0)
                    IDlist.Add(0);

                ResourceSwitch.SetActive(IDlist);

                this.QuestPanel.UpdateInfo(questInfo.QuestGroupID);
            }
            ResultPanel.SetActive((int)ResultPanelIndex.Quest);
        }

        else if (MainController.CurrentBattleType == BattleType.CityCapture)
        {
            CityBalance cInfo = MainController.Instance.CurrentCity;

            // Without city data no labels are filled, but the city panel is still selected.
            if (cInfo != null)
            {
                RewardInfo rInfo = BalanceController.Instance.getRewardInfo(cInfo.CaptureRewardID);

                if (rInfo != null)
                {
                    GoldLabel.text = string.Empty + rInfo.Gold;

                    CrystalLabel.text = string.Empty + rInfo.DonateCurrency;

                    ExpLabel.text = string.Empty + rInfo.Exp;

                    CommandPointsLabel.text = string.Empty + rInfo.MagicDust;

                    // Rows 0 and 5 are shown for any captured city with reward info, with 1 added
                    // for nonzero DonateCurrency and 4 added for nonzero MagicDust.
                    List<int> IDlist = new List<int> { 0, 5 };

                    if (rInfo.DonateCurrency > 0)
                        IDlist.Add(1);

                    if (rInfo.MagicDust > 0)
                        IDlist.Add(4);

                    ResourceSwitch.SetActive(IDlist);
                }

                this.CityPanel.UpdateInfo(cInfo.ID);
            }

            ResultPanel.SetActive((int)ResultPanelIndex.City);
        }
        else if (MainController.CurrentBattleType == BattleType.PVP)
        {
            // Gold and crystal gains are measured against values stored before the fight; for
            // example, 1500 gold now and 1200 before shows 300.
            int winGold = Player.Gold - MainController.LastGoldValue;
            int winCrystal = Player.Provision - MainController.LastCrystalsValue;

            // Experience comes from a fixed balance constant rather than from a difference.
            int winExp = BalanceController.LeagueFightWinExp;

            GoldLabel.text    = string.Empty + winGold;
            ProvisionLabel.text = string.Empty + winCrystal;
            ExpLabel.text     = string.Empty + winExp;

            // Row 2 joins the base rows 0 and 5 only when crystals were actually gained.
            List<int> IDlist = new List<int> { 0, 5 };

            if(winCrystal > 0)
            {
                IDlist.Add(2);
            }

            ResourceSwitch.SetActive(IDlist);

            if (!MainController.AutoVictory)
            {
                LeaguePanel.UpdateInfo(OnlineBuffer.Instance.CurrentEnemy.GetName(), Player.LeagueID);
            }
            else
            {
                LeaguePanel.UpdateInfo(TextController.Instance.getText("Auto_Victory"), Player.LeagueID);
            }

            ResultPanel.SetActive((int)ResultPanelIndex.League);
        }
        else if (MainController.CurrentBattleType == BattleType.ClanWar)
        {
            // Clan-war rewards use the same before-and-after difference as league fights.
            int winGold = Player.Gold - MainController.LastGoldValue;
            int winCrystal = Player.Provision - MainController.LastCrystalsValue;
            int winExp = BalanceController.LeagueFightWinExp;

            GoldLabel.text  = string.Empty + winGold;
            ProvisionLabel.text = string.Empty + winCrystal;
            ExpLabel.text   = string.Empty + winExp;

            List<int> IDlist = new List<int> { 0, 5 };

            if(winCrystal > 0)
            {
                IDlist.Add(2);
            }
            ResourceSwitch.SetActive(IDlist);

            if (MainController.AutoVictory)
            {
                ClanWarPanel.UpdateInfo(TextController.Instance.getText("Auto_Victory"));
            }
            else
            {
                ClanWarPanel.UpdateInfo(OnlineBuffer.Instance.CurrentEnemy.GetName());
            }

            ResultPanel.SetActive((int)ResultPanelIndex.ClanWar);
        }
        else if (MainController.CurrentBattleType == BattleType.Raid)
        {
            int winCrystal = Player.Provision - MainController.LastCrystalsValue;

            GoldLabel.text = (Player.Gold - MainController.LastGoldValue).ToString();
           
            // The raid row shows the attacker growth from the player's rush info; only rows 0 and
            // 6 are used here.
            RushLabel.text = Player.rushInfo.AttackerGrowth.ToString();
              
            List<int> IDlist = new List<int> { 0, 6 };

            ResourceSwitch.SetActive(IDlist);

            if (!MainController.AutoVictory)
            {
                RushPanel.UpdateInfo(OnlineBuffer.Instance.CurrentEnemy.GetName(), Player.LeagueID);
            }
            else
            {
                RushPanel.UpdateInfo(TextController.Instance.getText("Auto_Victory"), Player.LeagueID);
            }

            ResultPanel.SetActive((int)ResultPanelIndex.Rush);
        }
    }

    public void Close()
    {
        // The victory window is closed before any follow-up message is opened.
        Interface.Instance.CloseVictoryWindow(false);

        if (MainController.CurrentBattleType == BattleType.CityCapture )
        {
            CityBalance cInfo = MainController.Instance.CurrentCity;

            int lastCityID = BalanceController.Instance.GetLastIslandCity();

            // Only capturing the city that BalanceController names as the island's last one raises
            // message window 2.
            if (cInfo.ID == lastCityID)
            {
                LogController.Log("This is last city:" + cInfo.ID, LogController.LogType.Info);
                 
                WarningWindow warning = Interface.Instance.GetMessageWindow(2);

                Interface.Instance.ShowMessageWindow(warning);
            }
        }
    }


}
