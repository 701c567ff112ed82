/*
 * Fills the pre-battle screen each time it is enabled. It shows the league title and icon and the
 * player's place, glory and country flag. When OnlineBuffer holds a current enemy, it also shows
 * that enemy's name, place, glory and flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleWindow : MonoBehaviour
{
    public Text PlayerName, EnemyName, YourRank, YourRating, EnemyRank, EnemyRating, BattleNumber;

    public Image PlayerIcon, EnemyIcon, LeagueIcon;

    public RecordCircle Record1, Record2, Record3;


	// Use this for initialization
	void OnEnable ()
    {
        UpdateWindow();
	}

    void UpdateWindow()
    {
        LeagueInfo leagueInfo = BalanceController.Instance.GetLeagueInfo(Player.LeagueID);
        
        // The league name is used as a text key and is translated here.
        MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(leagueInfo._Name);

        int place = LeagueController.Instance.GetPlayerPlace(ServerController.UserID);
        YourRank.text = place.ToString();
        YourRating.text = Player.Glory.ToString();
        PlayerName.text = TextController.Instance.getText("Label_You");

        Sprite co = Storage.Instance.GetCountryIcon(Player.CountryCode);
        
        // Icons are replaced only when the storage lookup returns a sprite, so a missing one
        // leaves the previous sprite in place.
        if (co != null)
        {
            PlayerIcon.sprite = co;
        }

        Sprite leag = Storage.Instance.GetLeagueIcon(Player.LeagueID);

        if (leag != null)
        {
            LeagueIcon.sprite = leag;
            LeagueIcon.SetNativeSize();
        }


        // With no current enemy, the enemy fields keep whatever they showed last.
        if (OnlineBuffer.Instance.CurrentEnemy != null)
        {
            UserProfile player = OnlineBuffer.Instance.CurrentEnemy;
            EnemyName.text = player._Name;
            // The enemy's place comes from the same leaderboard lookup as the player's, keyed by
            // profile ID.
            EnemyRank.text = "" + LeagueController.Instance.GetPlayerPlace(player.ID);
            EnemyRating.text = "" + player.Glory;

            Sprite cou = Storage.Instance.GetCountryIcon(player.CountryCode);

            if (cou != null)
            {
                EnemyIcon.sprite = cou;
            }
        }

        
    }

    // Update is called once per frame
    void Update ()
    {
	    
	}

    public void CloseWindow()
    {
        Interface.Instance.CloseBattleWindow();
    }

    /// <summary>
    /// Does the same as CloseWindow.
    /// </summary>
    public void Back()
    {
        Interface.Instance.CloseBattleWindow();
    }
}
