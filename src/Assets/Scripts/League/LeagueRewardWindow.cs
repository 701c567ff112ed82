/*
 * Shows the player's final tournament place, the reward for it, and the current and next league,
 * refreshed on each enable. CollectReward asks the server to finish the tournament and closes the
 * window, but only while LeagueController reports the reward as not yet collected.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class LeagueRewardWindow : MonoBehaviour
{
    public Text LeagueName;
    public Image LeagueIcon;
    public Image RankIcon;
    public Text RankNumber;
    public Text RankNumberString;
    public Text RewardDonate;
    public Text RewardProvision;

    public Image NextLeagueIcon;
    public Image StatusIcon;
    public Text NextLeagueName;

    void OnEnable()
    {
        UpdateReward();
    }

    public void Close()
    {
        Interface.Instance.CloseLeagueRewardWindow();
    }

    public void CollectReward()
    {
        if (!LeagueController.RewardCollected)
        {
            ServerController.Instance.FinishTournament();
            Close();
        }
    }

    public void UpdateReward()
    {
        int place = LeagueController.Instance.GetPlayerPlace(ServerController.UserID);
        RankNumber.text = place.ToString();
		
        // The champion achievement check is passed whether the player finished first.
        GameServiceController._instance.CheckAchievment(Achievements.AchieventsType.CHAMPION, (place==1));
		
        LeagueReward reward = LeagueController.Instance.getRewardInfo(Player.LeagueID, place);
        RewardDonate.text = reward.donate_currency.ToString();
        RewardProvision.text = reward.provision.ToString();
		
        // Place 1 shows the winner label; any other place joins the number with the place label,
        // for example "4" followed by the place text.
        RankNumberString.text = (place == 1) ? 
			TextController.Instance.getText("Label_Winner") : MutableString.Start.Add(place.ToString()).Add(
			TextController.Instance.getText("Label_Place")).Build();
		Sprite icon = Storage.Instance.GetLeagueIcon(Player.LeagueID);
		if (icon != null)
		{
			LeagueIcon.sprite = icon;
			LeagueIcon.SetNativeSize();
		}
		
        LeagueInfo info = BalanceController.Instance.GetLeagueInfo(Player.LeagueID);
        if (info != null)
        {
			LeagueName.text = TextController.Instance.getText(info._Name);
		
			// The next league's name is shown only when the current league's info was found.
			int id = LeagueController.Instance.getNextLeague(Player.LeagueID);
			LeagueInfo next_info = BalanceController.Instance.GetLeagueInfo(id);
			NextLeagueName.text = TextController.Instance.getText(next_info._Name);
		}
    }
}
