/*
 * Shows either the player's own profile or the currently viewed enemy's, chosen by
 * MainController.ProfileMode each time the window is enabled. The own profile reads Player,
 * ClanController and LeagueController, keeps the name field editable and fills the defence slots
 * from Player's sorted defence units. The other profile reads OnlineBuffer.CurrentEnemy, locks the
 * name field and hides every defence slot. ChangeName validates an edited nickname and either
 * stores and sends it or shows an error window, and PressInvite sends a clan invite to the viewed
 * user.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public  class ProfileWindow:MonoBehaviour
{
    public Text NickLabel;
    public Text LevelLabel;
    public Text ClanName;
    public Text ProvinceCount; 
    public Text CommandPoints;
    public Text DefPoints;
    public Image LeagueIcon;
    public InputField NameInput;
    public Image NickChangeIcon;
    public GameObject InviteButton;

    private const int MaxNameChars = 20;
    private const int MinNameChars = 3;

    /// <summary>
    /// Fixed pool of slot widgets; its length caps how many defence unit groups can be shown at
    /// once.
    /// </summary>
    public List<ArmySlot> DefUnitList = new List<ArmySlot>();

	public void OnEnable()
	{
        // Refreshing on every enable keeps the view in step with whichever profile mode was set
        // before the window opened.
        UpdateWindow();
    }

    public void UpdateWindow()
    {
        if(MainController.Instance.ProfileMode == ProfileMode.Profile)
        {
            LogController.Log("Update My Profile",LogController.LogType.Info);

            UpdateMyProfile();//update profile from own data
        }
        else
        {
            LogController.Log("Update Enemy Profile", LogController.LogType.Info);

            UpdateOtherProfile();//update profile from enemy data
        }
    }

    private void UpdateMyProfile()
    {
        InviteButton.SetActive(false);
        NickChangeIcon.gameObject.SetActive(true);

        NameInput.interactable = true;

        /*nickname should send to server only when user push escape button, after typing*/
        NameInput.text = Player._Name;

        string level_label = TextController.Instance.getText("Label_Level");
        LevelLabel.text = Player.Level + " " + level_label;
 

        if (ClanController.Instance.ClanID > 0)
        {
            ClanName.text = ClanController.Instance.ClanName;
        }

        ProvinceCount.text = Player.IslandID.ToString();
        CommandPoints.text = Player.CommandPoints.ToString();

        int tour_points = LeagueController.Instance.GetTournamentDefPoints();
        // Shows the league controller's tournament defence points and Player.Def_TournamentPoints
        // separated by a slash, e.g. 12/30.
        DefPoints.text = MutableString.Start.Add(tour_points).Add("/").Add(Player.Def_TournamentPoints).Build();

        Sprite iconSprite = Storage.Instance.GetLeagueIcon(Player.LeagueID);

        // A missing sprite leaves the previous icon in place; SetNativeSize resizes the image to
        // the new sprite's pixel size.
        if (iconSprite != null)
        {
            LeagueIcon.sprite = iconSprite;
            LeagueIcon.SetNativeSize();
        }

        UpdateArmyList();
    }

    private void UpdateOtherProfile()
    {
        // The invite button starts visible only if the player is in a clan, and is hidden again
        // below when the viewed user already has one.
        InviteButton.SetActive(ClanController.Instance.ClanID > 0);

        NameInput.interactable = false;  

        UserProfile profile = OnlineBuffer.Instance.CurrentEnemy;

        NameInput.text = profile.GetName();

        string level_label = TextController.Instance.getText("Label_Level");

        LevelLabel.text = MutableString.Start.Add(profile.Level).Add(" ").Add(level_label).Build();

        if (profile.CurrentClan != null && profile.CurrentClan.ClanID > 0)
        {
            ClanName.text = profile.CurrentClan.GetClanName();
            this.InviteButton.SetActive(false);
        }

        ProvinceCount.text = profile.IslandID.ToString();  
        CommandPoints.text = profile.CommandPoints.ToString();  
        DefPoints.text =  profile.DefCommandPoints.ToString();

        Sprite iconSprite = Storage.Instance.GetLeagueIcon(profile.LeagueID);

        if (iconSprite != null)
        {
            LeagueIcon.sprite = iconSprite;
            LeagueIcon.SetNativeSize();
        }

        NickChangeIcon.gameObject.SetActive(false);

        UpdateOtherArmyList();
    }

    public void ChangeName()
    {
        string newName = NameInput.text;
        // The field receives the RTL-processed text, while validation and the stored Player name
        // use the raw input; only the server gets the processed form.
        NameInput.text = TextController.ApplyRTL(newName);

        if (CheckNameInput(newName))
        {
            Player._Name = newName;
            ServerController.Instance.SetUserName(TextController.ApplyRTL(newName));
        }
        else
        {
            LogController.Log("Incorrect name",LogController.LogType.Info);

            // Message window 1 is set not to auto-hide, so the error stays until the player
            // dismisses it.
            WarningWindow warning = Interface.Instance.GetMessageWindow(1);
            warning.AutoHide = false;
            warning.SetText(TextController.Instance.getText("Name_Create_Error"));
            Interface.Instance.ShowMessageWindow(warning);

        }
    }

    public bool CheckNameInput(string NameString)
    {
        // A name counts as valid only when CheckValidInput returns 0 for these arguments; any
        // other return value is treated as an error.
        return (TextController.CheckValidInput(NameString, 3, true) == 0);
    }
 

    private void UpdateOtherArmyList()//update defence of other user
    {
        int resCounter = 0;

        foreach (ArmySlot slot in this.DefUnitList)
        {
            slot.gameObject.SetActive(false);
            resCounter++;
        }
    }

    private void UpdateArmyList()
    {
        // Recalculating first makes DefSortedList current before the slots read it.
        Player.Instance.CalculateDefUnits();
        List<Player.UnitMainInfo> definfo = Player.Instance.DefSortedList;

        int count = 0;

        foreach (ArmySlot slot in this.DefUnitList)
        {
            // Slots are filled in list order and the extra ones are hidden. With 5 slots and 3
            // unit groups, slots 0 to 2 show units and slots 3 and 4 are hidden; groups beyond the
            // slot count are not shown.
            if (count < definfo.Count)
            {
                Player.UnitMainInfo info = definfo[count];
                slot.Ini(info.UnitID, info.Count, info.Level);
                slot.gameObject.SetActive(true);
            }
            else
            {
                slot.gameObject.SetActive(false);
            }

            count++;
        }
    }

    public void PressInvite()
    {
        LogController.Log("Invite To Clan",LogController.LogType.Info);

        UserProfile profile = OnlineBuffer.Instance.CurrentEnemy;

        // The invite is sent unless both the player and the viewed user already belong to a clan.
        bool hasOwnClan = ((ClanController.Instance.ClanID > 0) && (profile.CurrentClan!=null) && (profile.CurrentClan.ClanID > 0));

        if (!hasOwnClan)
        {
            ServerController.Instance.SendClanInvite(OnlineBuffer.Instance.CurrentEnemy.ID, "Join my clan!");
        }
    }

    public void Close()
    {
        Interface.Instance.CloseProfileWindow();
    }
}
