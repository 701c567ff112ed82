/*
 * Turns server JSON (SimpleJSON nodes) into game state. One MonoBehaviour, stored in the static
 * Instance field during Awake, writes parsed values into static Player fields, controller
 * singletons and its own dictionaries, then raises static Action events so listeners can refresh.
 * ParseLoginData handles the login payload and calls most of the other parsers in a fixed order,
 * then fires the clan, quest, units-loaded and user-model events. The remaining parsers serve
 * later responses such as clan lists, requests, invites, enemy profiles, tournaments, clan wars
 * and ratings. LoadTutorial is a coroutine that reads MyTutorials, so it depends on
 * ParseMyTutorials having filled it first.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every parser reached through the static Instance acts on whichever OnlineBuffer component ran
/// Awake last.
/// </summary>
public class OnlineBuffer : MonoBehaviour
{
    /// <summary>
    /// Created in Awake and only replaceable from inside this class; ParseLoginData passes it the
    /// last element of the daily_bonus array.
    /// </summary>
    public DailyBonusController dailyBonusController
    {
        get; private set;
    }
    /// <summary>
    /// Assigned in Awake; ParseLoginData also reaches ParseMyClan, ParseGroupList and
    /// ParseQuestList through this field rather than through this.
    /// </summary>
    public static OnlineBuffer Instance;
    /// <summary>
    /// All these events are static and are raised only after a null check, so having no subscriber
    /// is allowed; subscriptions are shared across instances and nothing here removes them.
    /// </summary>
    public static Action OnUserModelUpdate;
    public static Action OnMapUpdate;
    public static Action OnUnitsLoaded;
    /// <summary>
    /// The int events carry a delta of new minus old; ParseUserModel raises OnCrystalChanged when
    /// Player.Provision changes and OnProvisionChanged when Player.DonateCurrency changes.
    /// </summary>
    public static Action<int> OnGoldChanged;
    public static Action<int> OnCrystalChanged;
    public static Action<int> OnProvisionChanged;
    public static Action<int> OnGloryChanged;
    public static Action OnRequestsUpdate;
    public static Action OnInvitesUpdate;
    public static Action OnChatUpdate;
    public static Action OnClanMembersUpdate;
    public static Action OnUserCommonScienceUpdate;
    public static Action OnUserWarScienceUpdate;
    public static Action OnMagicUpdate;

    /// <summary>
    /// Rebuilt by ParseLeagueMembers on each call; when a player id repeats, the first row is kept.
    /// </summary>
    public Dictionary<int, Member> LeagueMembers = new Dictionary<int, Member>(); //id:member

    
    /// <summary>
    /// Replaced with a new dictionary by ParseClanMembers when my_clan is true, and by
    /// CleanClanInfo; keyed by PlayerID, so a repeated id makes Add throw.
    /// </summary>
    public Dictionary<int, ClanMember> ClanMembers = new Dictionary<int, ClanMember>();//id:member
    /// <summary>
    /// Holds the members of a previewed clan; replaced by ParseClanMembers when my_clan is false.
    /// </summary>
    public Dictionary<int, ClanMember> OtherClanMembers = new Dictionary<int, ClanMember>();//id:member
    /// <summary>
    /// Rebuilt by ParseClanList; keyed by ClanID.
    /// </summary>
    public Dictionary<int, ClanInfo> ClanList = new Dictionary<int, ClanInfo>();//id:info
    /// <summary>
    /// Rebuilt by ParseClanSearch; keyed by ClanID, separate from ClanList so a search does not
    /// overwrite the list.
    /// </summary>
    public Dictionary<int, ClanInfo> ClanSearchList = new Dictionary<int, ClanInfo>();//id:info

    /// <summary>
    /// Replaced by ParseEnemyUser; the enemy unit, upgrade and clan parsers write into this object,
    /// so ParseEnemyUser must run before them, as it does inside ParseEnemyModel.
    /// </summary>
    public UserProfile CurrentEnemy;

    //Tutorial
    public IndexedDictionary MyTutorials = new IndexedDictionary();  //сюда будем сохранять полученные туториалы, хранится id загруженного из базой 
    /// <summary>
    /// Filled by ParseTutorialsInStatic; a later row with the same id overwrites the earlier one.
    /// </summary>
    public Dictionary<int, Tutorial> AllTutorials = new Dictionary<int, Tutorial>(); //id:info
    private bool TutorialInit = false;
    /// <summary>
    /// Highest city id seen by ParseUserCities, never below 1 because the search starts at 1.
    /// </summary>
    public int MaxCapturedCity;


    /// <summary>
    /// Filled by ParseTopLevelList in server order, so the entry at index i has rank i + 1.
    /// </summary>
    public List<RatingMember> TopLevelList;

    /// <summary>
    /// These controllers are not created in this class; ParseLoginData calls Parse on each, so they
    /// must be assigned before the login data arrives.
    /// </summary>
    public ChainChestsController chainChestsController;
    public ChestsBonusController chestsBonusController;
    public BuilderController builderController;
    public HospitalController hospitalController;

    /// <summary>
    /// True until the first ParseUserModel finishes; while it is true, no currency-change events
    /// fire, so the initial load is not reported as a gain.
    /// </summary>
    private bool InitValues = true;
    /// <summary>
    /// Set by ParseUserModel to true only after a real level increase outside the tutorial.
    /// </summary>
    public bool WaitForLevel = true;

    /// <summary>
    /// Creates the daily bonus controller and publishes this component as Instance before any
    /// parser can be reached through it.
    /// </summary>
    void Awake()
    {        
        dailyBonusController = new DailyBonusController();
        Instance = this;
    }
    #region ParsingData
    /// <summary>
    /// Before entering the game, we need to get all info about user and planets
    /// </summary>
    /// <param name="userNode"></param>
    public void ParseLoginData(JSONNode userNode)
    {
        // Only the parsing steps depend on user_model being present; the clan, quest, units and
        // user-model events at the end fire either way.
        if (!userNode["user_model"].IsNull())
        {
            // Capital buildings are parsed first; ParseCapitalCities clears the controller's list,
            // adds every row and then calls CheckAndFinishBuildings.
            JSONNode node = userNode["user_capital_buildings"];
            ParseCapitalCities(node);

            // The user model sets ServerController.UserID, which ParseClanMembers and
            // ParseLeagueMembers later compare against to find the player's own rows.
            JSONNode node1 = userNode["user_model"];
            ParseUserModel(node1);

            // Cities are parsed without a null check; ParseUserCities loops over Count and also
            // updates MaxCapturedCity.
            JSONNode node2 = userNode["user_cities"];
            ParseUserCities(node2);
            // Tournament defence units are parsed without a null check; the target collection is
            // cleared first, so an empty node leaves it empty.
            ParseTournamentDefenceUnits(userNode["user_tournament_defence_units"]);

            if (!userNode["units"].IsNull())
            {
                // Replaces Player.UserUnits and Player.TypedUserUnits only when the key is
                // present; otherwise the previous contents stay.
                ParseUserUnits(userNode["units"]);
            }

            if (!userNode["units_donate"].IsNull())
            {
                // Premium units are cleared and refilled only when units_donate is present.
                ParsePremiumUnits(userNode["units_donate"]);
            }

            JSONNode node7 = userNode["unit_upgrades"];
            if (!node7.IsNull())
            {
                // Own unit upgrades are cleaned and refilled only when the node is present.
                ParseMyUnitUpgrades(node7);
            }
            if (!userNode["tournament"].IsNull())
            {
                // ParseTournament also returns early when the node has no id.
                ParseTournament(userNode["tournament"]);
            }
            if (!userNode["clan_model"].IsNull())
            {
                JSONNode my_clan_node = userNode["clan_model"];
                // Extra guard on the node's Value before the clan model is parsed; ParseMyClan
                // itself ignores a model with no id.
                if (my_clan_node.Value != null)
                {
                    Instance.ParseMyClan(my_clan_node);
                }
            }

            //наш приятный туториал, если его не прошли!
            if (!userNode["tutorial"].IsNull())
            {
                // MyTutorials is cleared and refilled here; LoadTutorial and the stock check below
                // both read it.
                ParseMyTutorials(userNode["tutorial"]);
            }

            if (!userNode["science_common"].IsNull())
            {
                // Common science rows are only added; ids already present in
                // Player.PlayerCommonScienceUpgrades are skipped.
                ParseUserCommonScience(userNode["science_common"]);
            }

            if (!userNode["science_unit"].IsNull())
            {
                // War science rows are only added, the same way as common science.
                ParseUserWarScience(userNode["science_unit"]);
            }


            if (!userNode["magic"].IsNull())
            {
                // Each magic row is added to the player; the list is not cleared in this method.
                ParseMagic(userNode["magic"]);
            }

            if (!userNode["quest_groups"].IsNull())
            {
                // Groups are parsed before quests because ParseGroupList calls SetAllNotAvaliable
                // on each group and ParseQuestList then calls AddAvaliable for each listed quest;
                // the reverse order would run the reset after the quests were added.
                JSONNode QuestGroupNode = userNode["quest_groups"];
                Instance.ParseGroupList(QuestGroupNode);
            }

            if (!userNode["quests"].IsNull())
            {
                JSONNode QuestNode = userNode["quests"];
                Instance.ParseQuestList(QuestNode);
            }

            if (!userNode["clan_war_rewards"].IsNull())
            {
                // When several reward rows arrive, the last one ends up as LastWarReward.
                ParseClanWarReward(userNode["clan_war_rewards"]);
            }

            if(!userNode["stock"].IsNull())
            {
                // Only the first element of the stock array is deserialized, through Unity's
                // JsonUtility from its JSON text.
                StockController.userStock = JsonUtility.FromJson<StockController.StockData>(userNode["stock"][0].ToString());
            }

            // Rush and storyline are parsed without a null check; ParseRush leaves a side's list
            // null when that side has no entries.
            ParseRush(userNode["rush"]);

            ParseStoryLine(userNode["storyline"]);

            // Only the last element of daily_bonus is used, read at index Count - 1.
            dailyBonusController.Parse(userNode["daily_bonus"][userNode["daily_bonus"].Count - 1]);

            // With no chain offer, the daily offer button is hidden and the remaining buttons are
            // repositioned; otherwise the last element of inapp_chain is parsed.
            if(userNode["inapp_chain"].IsNull())
            {
                MainPanel.Instance.dailyOfferBtn.SetActive(false);
                MainPanel.Instance.buttonsActiveAlign.UpdatePos();
            }
            else
            {
                chainChestsController.Parse(userNode["inapp_chain"][userNode["inapp_chain"].Count - 1]);
            }

            // These three controllers and the hospital receive their nodes without a null check.
            chestsBonusController.Parse(userNode["inapp_chests"]);

            builderController.Parse(userNode["inapp_builder"]);

            hospitalController.Parse(userNode["units_hospital"]);

            // Both expedition parsers skip the call when the node's JSON text is empty.
            ParseExpeditions(userNode["expeditions"]);
            ParseExpeditionsCommanders(userNode["expedition_commanders"]);

            // The stock window opens only when tutorial step 320 is already recorded and the
            // parsed stock has an id above zero.
            if(MyTutorials.ContainsKey(320) && StockController.userStock.id > 0)
            {
                Interface.Instance.StockWindowState(true);
            }
        }

        // Fired after all parsing so listeners see the clan and quest state set above.
        if (ServerController.OnClanUpdate != null)
        {
            ServerController.OnClanUpdate();
        }

        if (ServerController.OnQuestUpdate != null)
        {
            ServerController.OnQuestUpdate();
        }

        // Fired after units, premium units and upgrades have been parsed.
        if (OnUnitsLoaded != null)
        {
            OnUnitsLoaded();
        }

        // Raises OnUserModelUpdate last, after every other login event.
        InvokeUpdate();
    }

    /// <summary>
    /// A step counts as complete exactly when its id is a key in MyTutorials.
    /// </summary>
    public bool IsCompleteTutorialStep(int id)
    {
        return MyTutorials.ContainsKey(id);
    }
    /// <summary>
    /// Chooses where the tutorial resumes, based on the key at the last index of MyTutorials; most
    /// branches call SetStep, and some first queue server chain steps and start the chain.
    /// </summary>
    public IEnumerator LoadTutorial() //загрузим отметку в том какие туториалы мы завершили
    {
		// ParseUserModel clamps IslandID to at least 1, so this branch runs only for island 1; any
		// other island deactivates the tutorial.
		if (Player.IslandID <= 1) {
            int last_step = MyTutorials.KeyAtIndex(MyTutorials.Count - 1);

            // When the client has recorded a step beyond the last one stored on the server, the
            // engine skips and the coroutine ends without the final frame yield.
            if(TutorialFixer.LastClientStep > last_step)
            {
                //skip
                TutorialEngine.Instance.Skip();
                yield break;
            }

            LogController.Log("Tutorial Last Step:" + last_step, LogController.LogType.Info);
            // A last step of 320 or more deactivates the tutorial; everything below sets
            // InProgress before a branch is picked.
            if (last_step < 320) {
                TutorialEngine.InProgress = true;

                // Steps up to 30, including 0, restart from step 1 and send the start event.
                if (last_step <= 30) {
                    TutorialEngine.Instance.SetStep (1);
                    TutorialEngine.Instance.Activate ();
                    GameAnalityc.SendEvent ("Start tutorial", false);
                } else if (last_step == 40 || last_step == 50) {
                    
                    // For step 40 or 50: if capital building 2 exists with level above 0, steps 40
                    // and 50 are queued, the chain starts and play resumes at 60; otherwise it
                    // resumes at 40.
                    CapitalBuilding cs = CapitalController.Instance.GetBuilding (2);
                    if (cs != null && cs.Level > 0) {
                        ServerController.Instance.AddTurorialChainStep (40);
                        ServerController.Instance.AddTurorialChainStep (50);
                        ServerController.Instance.StartTutorialChain ();
                        TutorialEngine.Instance.SetStep (60);
                    } else {
                        TutorialEngine.Instance.SetStep (40);
                    }
                } else if (last_step == 60 || last_step == 70 || last_step == 80) {
                    // Steps 60, 70 and 80 all resume at 60.
                    TutorialEngine.Instance.SetStep (60);
                } else if (last_step == 90) {
                    CapitalMap.CurrentBuildingID = 2; //Враки LOL
                    Interface.Instance.OpenBarackWindow ();
                    // Step 90 opens the barrack window before resuming at 90.
                    TutorialEngine.Instance.SetStep (90);
                } else if (last_step == 91 || last_step == 100) {
                    // Steps 91 and 100 queue 91, start the chain and resume at 100.
                    ServerController.Instance.AddTurorialChainStep(91);
                    ServerController.Instance.StartTutorialChain ();
                    TutorialEngine.Instance.SetStep (100);
                } else if (last_step > 100 && last_step <= 170) {
                    // Any step from 101 to 170 finishes the capture of the first map city in
                    // silent battle mode, resumes at 180 and queues steps 110 to 170 before
                    // starting the chain.
                    int tutorial_city_id = MapController.Instance.GetFirstCityID ();

                    ServerController.BattleSilentMode = true;
                    ServerController.Instance.FinishCityCapture (tutorial_city_id, 1, true);
                    TutorialEngine.Instance.SetStep (180);
                    ServerController.Instance.AddTurorialChainStep (110);
                    ServerController.Instance.AddTurorialChainStep (120);
                    ServerController.Instance.AddTurorialChainStep (130);
                    ServerController.Instance.AddTurorialChainStep (140);
                    ServerController.Instance.AddTurorialChainStep (150);
                    ServerController.Instance.AddTurorialChainStep (160);
                    ServerController.Instance.AddTurorialChainStep (170);
                    ServerController.Instance.StartTutorialChain ();
                } else if (last_step == 180) {
                    // Step 180 queues step 170 again and resumes at 180.
                    ServerController.Instance.AddTurorialChainStep (170);
                    ServerController.Instance.StartTutorialChain ();
                    TutorialEngine.Instance.SetStep (180);
                    LogController.Log ("after battle", LogController.LogType.Info);
                } else if (last_step == 190 || last_step == 200 || last_step == 210) {
                    // Steps 190 to 210 switch to the capital map and resume at 190.
                    Interface.Instance.ToCapitalMap ();
                    TutorialEngine.Instance.SetStep (190);
                } else if (last_step == 220 || last_step == 230) {
                    Interface.Instance.ToCapitalMap ();
                    // For 220 or 230: if capital building 1 is above level 1, step 220 is queued
                    // and play resumes at 240; otherwise it resumes at 220. For example, level 2
                    // takes the first path and level 1 the second.
                    CapitalBuilding cs = CapitalController.Instance.GetBuilding (1);
                    if (cs != null && cs.Level > 1) {
                        ServerController.Instance.AddTurorialChainStep (220);
                        ServerController.Instance.StartTutorialChain ();
                        TutorialEngine.Instance.SetStep (240);
                    } else {
                        TutorialEngine.Instance.SetStep (220);
                    }
                } else if (last_step == 240 || last_step == 250 || last_step == 260) {
                    // Steps 240, 250 and 260 resume at 240 on the capital map.
                    Interface.Instance.ToCapitalMap ();
                    TutorialEngine.Instance.SetStep (240);
                } else if (last_step == 270) {
                    Interface.Instance.ToCapitalMap ();
                    // For step 270: if capital building 9 exists with level above 0, step 270 is
                    // queued and play resumes at 300; otherwise it stays at 270.
                    CapitalBuilding cs = CapitalController.Instance.GetBuilding (9);
                    if (cs != null && cs.Level > 0) {
                        ServerController.Instance.AddTurorialChainStep (270);
                        ServerController.Instance.StartTutorialChain ();
                        TutorialEngine.Instance.SetStep (300);
                    } else {
                        TutorialEngine.Instance.SetStep (270);
                    }
                } else if (last_step == 300 || last_step == 310) {
                    // Steps 300 and 310 resume at 300.
                    Interface.Instance.ToCapitalMap ();
                    TutorialEngine.Instance.SetStep (300);
                } else if (last_step == 320) {
                    Interface.Instance.ToCapitalMap ();
                    TutorialEngine.Instance.SetStep (320);
                } else {
                    // Any value below 320 that matches no branch, such as 35 or 95, deactivates
                    // the tutorial.
                    TutorialEngine.Instance.Deactivate ();
                }
            } else {
                TutorialEngine.Instance.Deactivate ();
            }
        } else {
            TutorialEngine.Instance.Deactivate ();
        }

        // Waits one frame before the coroutine ends.
        yield return null;
    }

    

    /// <summary>
    /// Pushes the parsed clan to ClanController and rebuilds ClanMembers; a model without an id
    /// changes nothing.
    /// </summary>
    public void ParseMyClan(JSONNode node)
    {
        ClanInfo parsed_clan = ParseClanModel(node);
	    if(parsed_clan != null)
	    {
			ClanController.Instance.UpdateMyClanInfo (parsed_clan);
		    // ClanMembers is rebuilt only when the members key exists, so a model without it keeps
		    // the previous member list.
		    if (node["members"]!=null) {
				JSONNode membersNode = node ["members"];
				ParseClanMembers (membersNode, true);
			}
	    }
    }

    /// <summary>
    /// Returns null when the node has no id. Experience and Total are both read from exp, and the
    /// name goes through ApplyRTL before it is stored.
    /// </summary>
    public ClanInfo ParseClanModel(JSONNode node)
    {
        if (node["id"] == null)
        {
            return null;
        }
        return new ClanInfo()
        {
            ClanID = node["id"].AsInt,
            Name = TextController.ApplyRTL(node["name"]),
            Description = node["description"],
            Country = node["country_id"].AsInt,
            Glory = node["glory"].AsInt,
            MinLevel = node["join_min_level"].AsInt,
            JoinType = node["join_type"].AsInt,
            Level = node["level"].AsInt,
            MembersCount = node["members_count"].AsInt,
            Experience = node["exp"].AsInt,
            Total = node["exp"].AsInt
            
        };      
    }

    /// <summary>
    /// Replaces the dictionary chosen by my_clan with a new empty one and fills it from the member
    /// rows; a repeated PlayerID makes Add throw.
    /// </summary>
    public void ParseClanMembers(JSONNode node,bool my_clan)
	{
        if (my_clan)
        {
            ClanMembers = new Dictionary<int, ClanMember>();
        }
        else
        {
            OtherClanMembers = new Dictionary<int, ClanMember>();
        }

		for (int i = 0; i < node.Count; i++)
		{
			JSONNode memberNode = node[i];
			ClanMember cm = ParseClanMember(memberNode);
            
            if (my_clan)
            {
                ClanMembers.Add(cm.PlayerID, cm);
                // For the player's own row, the clan rank is also copied into
                // ClanController.CurrentRank.
                if (ServerController.UserID == cm.PlayerID)
                {
                    ClanController.CurrentRank = cm.Rank;
                }
            }
            else
            {
                OtherClanMembers.Add(cm.PlayerID, cm);
            }
		}
		// The logged count is ClanMembers even when the other clan's list was the one filled.
		LogController.Log ("My Clan Parsed: " + ClanMembers.Count, LogController.LogType.Info);

		// Fires whenever OtherClanMembers is non-empty, including after an own-clan parse if an
		// earlier preview filled it.
		if (OtherClanMembers.Count > 0) {

			if (OnClanMembersUpdate != null) {
				OnClanMembersUpdate ();
			}

		}
	}

	/// <summary>
	/// Combines member_model, which holds ids, role and join time, with user_model, which is parsed
	/// into a UserProfile; glory and name are copied from that profile.
	/// </summary>
	public ClanMember ParseClanMember(JSONNode node)
	{

		JSONNode clan_node = node["member_model"];
		int dynamicID   = clan_node["id"].AsInt;
		int playerID   = clan_node["user_id"].AsInt;
		int clanID = clan_node["clan_id"].AsInt;
		int rank = clan_node["role"].AsInt;
		int timestamp = clan_node["join_timestamp"].AsInt;

		ClanMember _member = new ClanMember ();


		JSONNode userNode = node ["user_model"];
		UserProfile up = ParseBasicUser (userNode);
		_member.CurrentProfile = up;

		_member.PlayerID = playerID;
		_member.Rank = rank;
		_member.JoinTime = timestamp;
		_member.ClanID = clanID;
		_member.DynamicID = dynamicID;
		_member.Glory = up.Glory;
		_member._Name = up._Name;
		Debug.Log (_member._Name);

		return _member;
	}


    /// <summary>
    /// Empties only the own-clan members and hands the controller a default ClanInfo;
    /// OtherClanMembers is left unchanged.
    /// </summary>
    public void CleanClanInfo()
    {
        ClanMembers = new Dictionary<int, ClanMember>();
		ClanInfo CleanClanInfo = new ClanInfo ();
		ClanController.Instance.UpdateMyClanInfo (CleanClanInfo);
    }

    /// <summary>
    /// Sets the previewed clan and, when the node has members, refills OtherClanMembers, which can
    /// raise OnClanMembersUpdate.
    /// </summary>
    public void ParseOtherClan(JSONNode node,bool with_members)
    {       
        ClanInfo parsed_clan = ParseClanModel(node);
	    if(parsed_clan != null)
	    {
            ClanController.Instance.SetPreviewClan(parsed_clan); 
            if (node["members"] != null)
            {
                JSONNode membersNode = node["members"];
                ParseClanMembers(membersNode, false);
            }
	    }
    }
    /// <summary>
    /// Its for clan list!
    /// </summary>
    /// <param name="node"></param>
    public void ParseClanList(JSONNode node)
    {
        // A new dictionary is created on each call, so clans absent from the response disappear; a
        // repeated ClanID makes Add throw.
        ClanList = new Dictionary<int, ClanInfo>();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode clanNode = node[i];
            ClanInfo parsed_clan = ParseClanModel(clanNode);
            ClanList.Add(parsed_clan.ClanID, parsed_clan);
        }
    }

    public void ParseClanSearch(JSONNode node)
    {
        // Same rebuild as ParseClanList, into the separate search dictionary.
        ClanSearchList = new Dictionary<int, ClanInfo>();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode clanNode = node[i];
            ClanInfo parsed_clan = ParseClanModel(clanNode);
            ClanSearchList.Add(parsed_clan.ClanID, parsed_clan);
        }
    }

    /// <summary>
    /// Requests are passed to ClanController one by one without clearing it here, then the requests
    /// event and the chat event fire.
    /// </summary>
    public void ParseClanRequests(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode cNode = node[i];
            ClanRequest cr = ParseRequest(cNode);
            if (cr != null)
            {
                ClanController.Instance.AddRequest(cr);
            }
        }
        //gui update event
        if (OnRequestsUpdate != null)
        {
            OnRequestsUpdate();
        }
        InvokeUpdateChat();
    }

    /// <summary>
    /// Always builds a new request; the user fields are filled only when user_model is present, and
    /// glory comes from trophies.
    /// </summary>
    public ClanRequest ParseRequest(JSONNode node)
    {
        ClanRequest cr = new ClanRequest();
        cr.ID = node["id"].AsInt;
        cr.clanID = node["clan_id"].AsInt;
        cr.userID = node["user_id"].AsInt;
        cr.sendTime = node["timestamp"].AsDouble;
        cr.message = node["message"];
        LogController.Log("Request:" + cr.message, LogController.LogType.Info);
        JSONNode userNode = node["user_model"];
        if (userNode != null)
        {
            cr.userName = userNode["name"];
            cr.leadgueID = userNode["league_id"].AsInt;
            cr.Glory = userNode["trophies"].AsInt;
            cr.Level = userNode["level"].AsInt;
        }
        return cr;       
    }

	/// <summary>
	/// Mirrors ParseClanRequests for invites: adds each one to ClanController, then raises the
	/// invites and chat events.
	/// </summary>
	public void ParseClanInvites(JSONNode node)
	{
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode cNode = node[i];
            ClanInvite cr = ParseInvite(cNode);
            if (cr != null)
            {
                ClanController.Instance.AddInvite(cr);
            }
        }
        //gui update event
        if (OnInvitesUpdate != null)
        {
            OnInvitesUpdate();
        }
        InvokeUpdateChat();
	}

    /// <summary>
    /// The invite's own id, clan id, user id, time and message come from the row; the clan's glory,
    /// level, war zone count, country, join type and RTL-adjusted name come from the nested
    /// clan_model.
    /// </summary>
    public ClanInvite ParseInvite(JSONNode node)
    {
        ClanInvite cr = new ClanInvite();
        JSONNode cm = node["clan_model"];
        cr.ID = node["id"].AsInt;
        cr.clanID = node["clan_id"].AsInt;
        cr.userID = node["user_id"].AsInt;

        cr.ClanGlory = cm["glory"].AsInt;
        cr.ClanLevel = cm["level"].AsInt;
        cr.ClanZones = cm["clan_war_zones_count"].AsInt;
        cr.CountryID = cm["country_id"].AsInt;
        cr.JoinType = cm["join_type"].AsInt;
        cr.ClanName = TextController.ApplyRTL(cm["name"]);

        cr.sendTime = node["timestamp"].AsDouble;
        cr.message = node["message"];
        return cr;        
    }

    /// <summary>
    /// Shared by the request and invite parsers so that a chat listener refreshes after either one.
    /// </summary>
    public void InvokeUpdateChat()
    {
        if (OnChatUpdate != null)
        {
            OnChatUpdate();
        }
    }

    public void InvokeMapUpdate()
    {
        if (OnMapUpdate!=null)
        {
            OnMapUpdate();
        }
    }

    /// <summary>
    /// Raises OnUserModelUpdate if anyone subscribed; ParseLoginData calls it at the end.
    /// </summary>
    public void InvokeUpdate()
    {
        if (OnUserModelUpdate != null)
        {
            OnUserModelUpdate();
        }
    }

	/// <summary>
	/// Overwrites the static Player state from the user row, raises currency deltas after the first
	/// call, updates WaitForLevel and then rechecks locks and achievements.
	/// </summary>
	public void ParseUserModel(JSONNode node)
	{
        // Captured before Player.Level is overwritten so the level-up test below can compare old
        // and new.
        int old_level = Player.Level;

        //store values:
        ServerController.UserID = node["id"].AsInt;
        string _CountryCode = node["country_code"];
		int _DonateCurrency = node["donate_currency"].AsInt;
		// The gems value is stored into Player.Provision, and its change is reported through
		// OnCrystalChanged.
		int _Crystals = node["gems"].AsInt;
		int _Gold = node["gold"].AsInt;
		int _MagicDust = node["magic_dust"].AsInt;
		int _QuestPoints = node["quest_point"].AsInt;
		int _Exp = node["exp"].AsInt;
		int _Level = node["level"].AsInt;
		int _LastTaxTime = node["last_tax_timestamp"].AsInt;
		
		int _QuestPointTimestamp = node["last_quest_point_timestamp"].AsInt;
       	
        // The old values are read before the apply block so the deltas below can be computed.
        int OldGoldValue = Player.Gold;
        int OldCrystalValue = Player.Provision;
        int OldDonateCurrency = Player.DonateCurrency;


        //apply
        Player.CountryCode = _CountryCode;
	    Player.DonateCurrency = _DonateCurrency;
		Player.Provision = _Crystals;
		Player.Gold = _Gold;
		Player.MagicDust = _MagicDust;
		Player.QuestPoints = _QuestPoints;
		Player.Exp = _Exp;
		Player.Level = _Level;
		Player.LastTaxTime = _LastTaxTime;
	    Player.LeagueID =  node["league_id"].AsInt;
		Player.TournamentPoints =  node["tournament_points"].AsInt;
		Player.expeditionExp =  node["expedition_exp"].AsInt;
		Player.expeditionLevel = node["expedition_level"].AsInt;
		Player.CommandPoints =  node["command_points"].AsInt;
		// The WARLORD achievement check passes true once CommandPoints reaches 500; for example,
		// 499 passes false and 500 passes true.
		GameServiceController._instance.CheckAchievment (Achievements.AchieventsType.WARLORD, (Player.CommandPoints >= 500));

		AdditionalTutor.Instance.Get.TutorailStep ("COMMAND", 0, AdditionalTutor.CHECK_TYPE.CHECK_END);

		Player.Glory = node["trophies"].AsInt;
		Player.ClanLeaveTime =  node["clan_leave_timestamp"].AsInt;

        // Rush stats are copied first and the rush timer is started afterwards, so the timer
        // starts from the new cooldown and shield values.
        Player.rushInfo.attackerRating = node["rush_attacker_rating"].AsInt;
        Player.rushInfo.defenderRating = node["rush_defender_rating"].AsInt;
        Player.rushInfo.battlesWon = node["rush_battles_won"].AsInt;
        Player.rushInfo.battlesLoose = node["rush_battles_loose"].AsInt;
        Player.rushInfo.goldTotal = node["rush_gold_grabbed_total"].AsInt;
        Player.rushInfo.goldWeek = node["rush_gold_grabbed_week"].AsInt;
        Player.rushInfo.lastRushTime = node["rush_cooldown"].AsInt;
        Player.rushInfo.shieldRushTime = node["rush_shield_timestamp"].AsInt;
        RushController.Instance.StartuRushTimer();

        // An empty name leaves the previous Player._Name in place.
        if (node["name"]!=string.Empty)
        {
            Player._Name = node["name"];
        }
       
        Player.LastQuestPointTime = _QuestPointTimestamp;

        int islandID = node["island_id"].AsInt;
        
        // An island id of 0, a negative one or a missing one becomes 1; LoadTutorial relies on
        // this value being at least 1.
        if (islandID < 1)
        {
            islandID = 1;
        }
        Player.IslandID = islandID;

        Player.Def_TournamentPoints = node["def_command_points"].AsInt;
        // Skipped on the first call because the old values are then only defaults, not real
        // balances.
        if (!InitValues)
        {
            if(Player.Gold != OldGoldValue)
            {
                // For example, old gold 1000 and new gold 1250 give +250; spending gives a
                // negative delta.
                int delta = Player.Gold - OldGoldValue;
                if(OnGoldChanged!=null)
                {
                    OnGoldChanged(delta);
                }
            }

            if(Player.Provision != OldCrystalValue)
            {
                int delta = Player.Provision - OldCrystalValue;
                if(OnCrystalChanged!=null)
                {
                    OnCrystalChanged(delta);
                }
            }

            if(Player.DonateCurrency != OldDonateCurrency)
            {
                int delta = Player.DonateCurrency - OldDonateCurrency;
                if(OnProvisionChanged!=null)
                {
                    OnProvisionChanged(delta);
                }
            }
        }

        //------------------------------
        //Wait for level logic (предложение всяких окошек о новом уровне, тайленте и тд)
        //------------------------------
        if (!TutorialEngine.InProgress)
        {
            // Left unchanged while the tutorial runs. Old level 4 and new level 5 give true; old
            // level 0, as on the first load, gives false even when the new level is 5.
            WaitForLevel = old_level > 0 && Player.Level > old_level;
        }


        //end: 
        InitValues = false;

        // Locks are rechecked after every value is applied; the Raid lock is checked only when no
        // window is open.
        LockController.CheckAllLocked();
        if (!Interface.isSomeWindowActive)
        {
            LockController.CheckLockedByID(LockController.LockObject.LockObjectType.Raid);
        }

        GameAnalityc.UpdateUserProps ();
        // The GENERAL achievement check passes true from level 15 up.
        GameServiceController._instance.CheckAchievment (Achievements.AchieventsType.GENERAL, (Player.Level >= 15));
    }


    /// <summary>
    /// Uses only the last storyline row and maps its result id through StorilyneIDS, minus 1. For
    /// example, a mapped value of 5 gives step 4. An empty node leaves the step unchanged.
    /// </summary>
    public void ParseStoryLine(JSONNode RootNode)
    {
        if (RootNode.Count > 0)
        {
            Debug.Log(RootNode[RootNode.Count - 1]["storyline_result_id"].AsInt);
            Player.Instance.currentStorylineStepID = (BalanceController.Instance.StorilyneIDS[RootNode[RootNode.Count - 1]["storyline_result_id"].AsInt]) - 1;
            LogController.Log(string.Format("CUR STORY STEP:{0}", Player.Instance.currentStorylineStepID), LogController.LogType.Info);
        }
    }

	/// <summary>
	/// For rush data, units come from units_team and upgrade levels from science_unit instead of
	/// units and unit_upgrades. The user is parsed first so that CurrentEnemy exists for the later
	/// steps.
	/// </summary>
	public void ParseEnemyModel(JSONNode RootNode,bool isParseClan, bool isRushParse = false)
    {   
        string unitsNodeParamName = isRushParse ? "units_team" : "units";
        string unitsLevelNodeParamName = isRushParse ? "science_unit" : "unit_upgrades";

        JSONNode node = RootNode["user_model"];
        ParseEnemyUser(node);

        if(isParseClan)
        {
            ParseEnemyClanModel(RootNode);
        }        

        // Both C# null and the literal string "null" are treated as absent, and an empty array is
        // skipped.
        if (RootNode[unitsNodeParamName] != null && RootNode[unitsNodeParamName] != "null")
        {
            JSONNode UserUnits = RootNode[unitsNodeParamName];//units
            if (UserUnits.Count > 0)
            {             
                ParseEnemyUnits(UserUnits);
            }
        }

        if (RootNode[unitsLevelNodeParamName] != null && RootNode[unitsLevelNodeParamName] != "null")
        {
            JSONNode unitUpgradeNode = RootNode[unitsLevelNodeParamName];//"unit_upgrades"
            if (unitUpgradeNode.Count > 0)
            {
                ParseEnemyUnitUpgrades(unitUpgradeNode);
            }
        }
    }


    /// <summary>
    /// Fills CurrentEnemy's clan and clan-member info only when each node is present, not the
    /// string "null", and non-empty.
    /// </summary>
    public void ParseEnemyClanModel(JSONNode RootNode)
    {
        if (RootNode["clan_model"] != null && RootNode["clan_model"] != "null")
        {
            JSONNode EnemyClan = RootNode["clan_model"];//"clan_model"
            if (EnemyClan.Count > 0)
            {
                ClanInfo parsed_clan = ParseClanModel(EnemyClan);
                CurrentEnemy.CurrentClan = parsed_clan;
            }
        }

        if (RootNode["clan_member_model"] != null && RootNode["clan_member_model"] != "null")
        {
            JSONNode EnemyClanMember = RootNode["clan_member_model"];//"clan_member_model"
            if (EnemyClanMember.Count > 0)
            {
                // A bare ClanMember holding only the ids, role, join time and clan rating; no
                // profile is attached.
                ClanMember curMember = new ClanMember();
                curMember.DynamicID = EnemyClanMember["id"].AsInt;
                curMember.ClanID = EnemyClanMember["clan_id"].AsInt;
                curMember.Rank = EnemyClanMember["role"].AsInt;
                curMember.JoinTime = EnemyClanMember["join_timestamp"].AsInt;
                curMember.ClanRating = EnemyClanMember["clan_rating"].AsInt;
                CurrentEnemy.ClanMemberModel = curMember;
            }
        }
    }

    /// <summary>
    /// Replaces CurrentEnemy with a new profile; glory is not read here, and the name is set only
    /// when present and not "null".
    /// </summary>
    public void ParseEnemyUser(JSONNode node)
	{
		UserProfile user = new UserProfile();

		user.ID = node["id"].AsInt;
		user.CountryCode = node["country_code"];
		user.DonateCurrency =  node["donate_currency"].AsInt;
		user.Crystals =  node["gems"].AsInt;
		user.Gold =  node["gold"].AsInt;
		user.MagicDust =  node["magic_dust"].AsInt;
		user.QuestPoints =  node["quest_point"].AsInt;
		user.Exp =  node["exp"].AsInt;
		user.Level =  node["level"].AsInt;


		user.LeagueID =  node["league_id"].AsInt;
		user.TournamentPoints =  node["tournament_points"].AsInt;
		user.CommandPoints =  node["command_points"].AsInt;
        user.IslandID = node["island_id"].AsInt;
        user.DefCommandPoints = node["def_command_points"].AsInt;
        if (node["name"] != null &&  node["name"] != "null")
        {
            user._Name = node["name"];
        }
        CurrentEnemy = user;
	}

    /// <summary>
    /// Returns a new profile without touching CurrentEnemy; unlike ParseEnemyUser, it reads
    /// trophies into Glory, plus the android id and clan leave time.
    /// </summary>
    public UserProfile ParseBasicUser(JSONNode node)
    {
        UserProfile user = new UserProfile();

        user.ID = node["id"].AsInt;
        user.AndroidID = node["android_id"].AsInt;
        user.CountryCode = node["country_code"];
        user.DonateCurrency = node["donate_currency"].AsInt;
        user.Crystals = node["gems"].AsInt;
        user.Gold = node["gold"].AsInt;

        user.Glory = node["trophies"].AsInt;

        user.MagicDust = node["magic_dust"].AsInt;
        user.QuestPoints = node["quest_point"].AsInt;
        user.Exp = node["exp"].AsInt;
        user.Level = node["level"].AsInt;
        user.LeagueID = node["league_id"].AsInt;
        user.TournamentPoints = node["tournament_points"].AsInt;
        user.CommandPoints = node["command_points"].AsInt;
        user.ClanLeaveTime = node["clan_leave_timestamp"].AsInt;
        user._Name = node["name"];
        return user;
    }

	/// <summary>
	/// Does nothing when no enemy has been parsed; otherwise appends each unit-level pair to
	/// CurrentEnemy.
	/// </summary>
	public void ParseEnemyUnitUpgrades(JSONNode node)
	{
		if (CurrentEnemy != null) {
			for (int i = 0; i < node.Count; i++) {
				JSONNode unitNode = node [i];
				UnitUpgrade upgrd = new UnitUpgrade ();
				upgrd.UnitID = unitNode ["unit_id"].AsInt;
				upgrd.UnitLevel = unitNode ["level"].AsInt;
				CurrentEnemy.AddUpgrade (upgrd);
			}
		}
	}

	/// <summary>
	/// Own upgrades are cleaned first, so the node fully replaces the previous set.
	/// </summary>
	public void ParseMyUnitUpgrades(JSONNode node)
	{
		Player.Instance.CleanUpgrades ();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode unitNode = node[i];
			UnitUpgrade upgrd = new UnitUpgrade();
			upgrd.UnitID =  unitNode["unit_id"].AsInt;
			upgrd.UnitLevel = unitNode["level"].AsInt;
			Player.Instance.AddUpgrade(upgrd);
		}
	}

	/// <summary>
	/// Clears the enemy's units before adding. position_y is written to the z axis, so positions
	/// lie on the x/z plane.
	/// </summary>
	public void ParseEnemyUnits(JSONNode units)
	{
        if (CurrentEnemy != null)
        {           
            CurrentEnemy.Clear();
            for (int i = 0; i < units.Count; i++)
            {
                JSONNode unitNode = units[i];
                Player.UserUnitInfo cur_info = new Player.UserUnitInfo();
                cur_info.DynamicID = unitNode["id"].AsInt;
                cur_info.unitID = unitNode["unit_id"].AsInt; //static id  
                cur_info.unitIsHired = (unitNode["is_built"].AsInt == 1); // if is built
                cur_info.UnitPosition.x = unitNode["position_x"].AsFloat;
                cur_info.UnitPosition.z = unitNode["position_y"].AsFloat;
                cur_info.SpawnOrder = unitNode["def_order"].AsInt;

                CurrentEnemy.AddUnit(cur_info);
             
            }
        }
    }

	/// <summary>
	/// UserUnits keeps every unit by its row id. TypedUserUnits counts units per static id, but
	/// only those with a building timestamp of 0 or less. For example, three rows of unit 7, one
	/// with a timestamp above 0, give TypedUserUnits[7] = 2.
	/// </summary>
	public void ParseUserUnits(JSONNode units)
	{

        Player.UserUnits.Clear();
        Player.TypedUserUnits.Clear();
        for (int i = 0; i < units.Count; i++)
        {
            JSONNode unitNode = units[i];
            Player.UserUnitInfo cur_info = new Player.UserUnitInfo();
            cur_info.unitID = unitNode["unit_id"].AsInt; //static id           
            cur_info.unitIsHired = (unitNode["is_built"].AsInt == 1); // if is hired
            cur_info.unitTimestamp = unitNode["building_timestamp"].AsInt;
            // A repeated row id makes Add throw.
            Player.UserUnits.Add(unitNode["id"].AsInt,cur_info);
            if (cur_info.unitTimestamp <= 0)
            {
                if (Player.TypedUserUnits.ContainsKey(cur_info.unitID))
                {
                    Player.TypedUserUnits[cur_info.unitID]++;
                }
                else
                {
                    Player.TypedUserUnits.Add(cur_info.unitID, 1);
                }
            }
        }            
    }

	/// <summary>
	/// Stores the defence layout keyed by row id, with position_y mapped to z as for enemy units,
	/// plus the spawn order.
	/// </summary>
	public void ParseTournamentDefenceUnits(JSONNode units)
    {
        Player.UserTournamentDefenceUnits.Clear();
		LogController.Log("ParseTournamentDefenceUnits"+units.Count, LogController.LogType.Info);
        for (int i = 0; i < units.Count; i++)
        {
            JSONNode unitNode = units[i];
            Player.UserUnitInfo cur_info = new Player.UserUnitInfo();
            cur_info.unitID = unitNode["unit_id"].AsInt; //static id
            cur_info.UnitPosition.x = unitNode["position_x"].AsFloat;
            cur_info.UnitPosition.z = unitNode["position_y"].AsFloat;
            cur_info.SpawnOrder = unitNode["def_order"].AsInt;
            Player.UserTournamentDefenceUnits.Add(unitNode["id"].AsInt, cur_info);
        }
           
    }

    /// <summary>
    /// Clears premium units, then stores each one under its row id together with its timestamp.
    /// </summary>
    public void ParsePremiumUnits(JSONNode units)
    {

        Player.ClearPremiumUnits();

        for (int i = 0; i < units.Count; i++)
        {
            JSONNode unitNode = units[i];
            Player.UserUnitInfo cur_info = new Player.UserUnitInfo();
            cur_info.unitID = unitNode["unit_id"].AsInt; //static id           
            cur_info.unitTimestamp = unitNode["timestamp"].AsInt; // time
            cur_info.DynamicID = unitNode["id"].AsInt;
            Player.AddPremiumUnit(cur_info.DynamicID,cur_info);
        }
    }

    /// <summary>
    /// Builds the static science tree: each branch gets its upgrades, each upgrade gets its
    /// bonuses, and every upgrade and branch is registered with BalanceController. This method is
    /// not called from ParseLoginData.
    /// </summary>
    public void ParseCommonScience(JSONNode Root) //парсим все основные ветви: 
    {
        for (int i = 0; i < Root.Count; i++)
        {
            JSONNode generalBranchNode = Root[i];
            int generalBranchID = generalBranchNode["id"].AsInt;            
            string generalBranchName = generalBranchNode["name"];
            string generalBranchDescription = generalBranchNode["description"];
            int generalBranchPlayerLevel = generalBranchNode["condition_user_level"].AsInt;
            GeneralScienceBranch genBranch = new GeneralScienceBranch(generalBranchID, generalBranchName, generalBranchDescription, generalBranchPlayerLevel);
            JSONNode upgradesNode = generalBranchNode["upgrades"];
            for (int j = 0; j < upgradesNode.Count; j++)
            {
                JSONNode upgradeNode = upgradesNode[j];
                int upgradeID = upgradeNode["id"].AsInt;               
                int parentBranch = upgradeNode["science_common_id"].AsInt;
                int unlock_condition = upgradeNode["unlock_condition_id"].AsInt;
                int upgrade_condition = upgradeNode["upgrade_condition_id"].AsInt;
                JSONNode upgradeBonuses = upgradeNode["bonus"];
                GeneralUpgrade gm_u = new GeneralUpgrade(upgradeID, parentBranch, unlock_condition, upgrade_condition);

                for (int k = 0; k < upgradeBonuses.Count; k++)
                {              
                    int dynID = upgradeBonuses[k]["id"].AsInt;
                    int staticID = upgradeBonuses[k]["bonus_id"].AsInt;//Defs.GENERAL_UPGRADE_BONUS_TYPE
                    int upgrID = upgradeBonuses[k]["science_common_upgrade_id"].AsInt;
                    float val = upgradeBonuses[k]["value"].AsFloat;

                    GeneralUpgradeBonus bonus = new GeneralUpgradeBonus(dynID, staticID, upgrID, val);                  
                    gm_u.BonusList.Add(bonus);
                }
                // Each upgrade is registered both in its branch and directly in BalanceController,
                // so it can be found by either route.
                genBranch.AddUpgrade(gm_u);
                BalanceController.Instance.AddCommonScience(gm_u);

            }
            BalanceController.Instance.AddGeneralBranch(genBranch);            
        }       
    }

    /// <summary>
    /// Only adds rows whose id is new; rows already stored are kept, and nothing is removed when
    /// the server omits them.
    /// </summary>
    public void ParseUserCommonScience(JSONNode Root)
    {
        for (int i = 0; i < Root.Count; i++)
        {
            JSONNode CurNode = Root[i];
            int ID = CurNode["id"].AsInt;
            int userID = CurNode["user_id"].AsInt;
            int commonScienceUpgradeID = CurNode["science_common_upgrade_id"].AsInt;
            if (!Player.PlayerCommonScienceUpgrades.ContainsKey(ID))
            {
                Player.PlayerCommonScienceUpgrades.Add(ID, commonScienceUpgradeID);
            }
        }
        if (OnUserCommonScienceUpdate != null)
        {
            OnUserCommonScienceUpdate();
        }
    }

    /// <summary>
    /// Same additive merge as the common science parser, into PlayerWarScienceUpgrades.
    /// </summary>
    public void ParseUserWarScience(JSONNode Root)
    {
        for (int i = 0; i < Root.Count; i++)
        {
            JSONNode CurNode = Root[i];
            int ID = CurNode["id"].AsInt;
            int userID = CurNode["user_id"].AsInt;
            int unitUpgradeID = CurNode["science_unit_upgrade_id"].AsInt;
            if (!Player.PlayerWarScienceUpgrades.ContainsKey(ID))
            {
                Player.PlayerWarScienceUpgrades.Add(ID, unitUpgradeID);
                Debug.Log("war science:" + ID + "; upgrade id" + unitUpgradeID);
            }
        }

        if (OnUserWarScienceUpdate!=null)
        {
            OnUserWarScienceUpdate();
        }
    }
    /// <summary>    
    /// it fills the dictionary of tutorial type, that is user's tutorials
    /// </summary>
    /// <param name="Root"></param>
    public void ParseMyTutorials(JSONNode Root)
    {
        MyTutorials.Clear();

	
        for (int i = 0; i < Root.Count; i++) //берем все пройденные туторилы которые получили из базы
        {
            JSONNode CurNode = Root[i];
            int dynID = CurNode["id"].AsInt;
            int step_id = CurNode["tutorial_step_id"].AsInt;
            bool rewarded = CurNode["is_rewarded"].AsInt != 0;

            if (!MyTutorials.ContainsKey(step_id)) //если нет
            {
                MyTutorials.Add(step_id, dynID);
	
                if (rewarded) {
                    BalanceController.Instance.deleteByID (step_id);
                }else {
                    BalanceController.Instance.setAsWaiting (step_id);
                }

            }
        }


        // Called after the whole list is processed so the extra tutor sees the final set.
        AdditionalTutor.Instance.Get.UpdateTutorial();
    }
    /// <summary>
    /// парсим статику из сбалансера в словарь
    /// </summary>
    /// <param name="Root"></param>
    public void ParseTutorialsInStatic(JSONNode Root)
    {
        for (int i = 0; i < Root.Count; i++)
        {
            Tutorial CurTutorial = new Tutorial();
            JSONNode CurNode = Root[i];
            CurTutorial.ID = CurNode["id"].AsInt;
            CurTutorial.ConditionStepID = CurNode["condition_step_id"].AsInt;
            CurTutorial.NameTutorial = "Tutorial.Event.Name." + CurTutorial.ID;
            CurTutorial.Description = "Tutorial.Event.Desc." + CurTutorial.ID;
            CurTutorial.RewardExp = CurNode["reward_exp"].AsInt;
            CurTutorial.RewardGems = CurNode["reward_gems"].AsInt;
            CurTutorial.RewardGold = CurNode["reward_gold"].AsInt;
            CurTutorial.RewardDonateCorrency = CurNode["reward_donate_currency"].AsInt;
            CurTutorial.isWaitForReward = false;
            CurTutorial.isAdditionalTutorial = false;
            if (!AllTutorials.ContainsKey(CurTutorial.ID))
            {
                AllTutorials.Add(CurTutorial.ID, CurTutorial);
            }
            else
            {
                AllTutorials[CurTutorial.ID] = CurTutorial;
            }

        }
    }

    /// <summary>
    /// Does nothing without an id. It records phase and start time, rebuilds members and fight
    /// history, then decides whether the player keeps or drops the league.
    /// </summary>
    public void ParseTournament(JSONNode node)
    {
		if (node["id"] == null) {
			return;
		}

		int leagueDynID = node ["id"].AsInt;
		int leagueID = node ["league_id"].AsInt;
		int timestamp = node ["start_timestamp"].AsInt;
		int phase = node ["phase"].AsInt;
        LeagueController.TournamentState = phase;
        LeagueController.LeagueTime = timestamp;

        // Members are parsed before the reward check because ParseLeagueMembers sets
        // LeagueController.RewardCollected from the player's own row.
        if (node["members"] != null)
        {
            ParseLeagueMembers(node["members"]);
        }
        // The fight story is cleared even when no fights arrive, then refilled and sorted.
        LeagueController.Instance.CleanFightStory();
        //fight story      
        if (node["fights"] != null)
        {
            JSONNode fight_list_node = node["fights"];
            for (int i = 0; i < fight_list_node.Count; i++)
            {
                JSONNode fight_node = fight_list_node[i];
                FightInfo fi = ParseFightInfo(fight_node);
                LeagueController.Instance.AddFightInfo(fi);
            }
        }

        LeagueController.Instance.SortFights();

        // Only phase 3 with the reward already collected clears a matching league, for example
        // Player.LeagueID 4 with leagueID 4 becoming 0; any other case adopts leagueID and calls
        // JoinOk when it is above 0.
        bool is_reward =  phase == 3; //if in reward phase
        if (is_reward && LeagueController.RewardCollected) //пытаемся взять награду если новых лиг нет и мы уже получили награду
		{
            if (Player.LeagueID == leagueID) //если это участвовавшая в турнире лига
            {
			    Player.LeagueID = 0;
            }
		}
		else
		{		
            Player.LeagueID = leagueID;
            LeagueController.LeagueTime = timestamp;
            if (leagueID > 0) {
                LeagueController.Instance.JoinOk();
            }
		}
    }

	/// <summary>
	/// Maps one fight row; is_win stays an int rather than a bool.
	/// </summary>
	public FightInfo ParseFightInfo(JSONNode fightNode)
	{
		return new FightInfo()
		{
			ID          = fightNode["id"].AsInt,
			isWin       = fightNode["is_win"].AsInt,
			attacker_id = fightNode["attacker_user_id"].AsInt,
		    defender_id = fightNode["defender_user_id"].AsInt,
			timestamp   = fightNode["timestamp"].AsInt 
		};
	}

	/// <summary>
	/// Rebuilds LeagueMembers. If the player's own row is missing, RewardCollected keeps its
	/// previous value.
	/// </summary>
	public void ParseLeagueMembers(JSONNode list_node)
	{
        LeagueMembers = new Dictionary<int, Member>();
		for (int i = 0; i < list_node.Count; i++)
		{
			JSONNode member_node = list_node[i];
            Member parsed_member = ParseLeagueMember(member_node);
            if (parsed_member != null)
            {
                if (parsed_member.PlayerID == ServerController.UserID)
                {
                    LeagueController.RewardCollected = parsed_member.Rewarded > 0;
                }
                if (!LeagueMembers.ContainsKey(parsed_member.PlayerID))
                {
                    LeagueMembers.Add(parsed_member.PlayerID, parsed_member);
                }
                 
            }
            
		}
           
	}
    /// <summary>
    /// Never returns null. Wins add attacks won and defends won, and losses are summed the same
    /// way; for example, 3 and 2 give 5. Only the country code goes into the attached profile.
    /// </summary>
    private Member ParseLeagueMember(JSONNode member_node)
    {
        int dyn_id = member_node["id"].AsInt;//dyn_id
        int league_id = member_node["tournament_id"].AsInt;//leag_id
        int player_id = member_node["user_id"].AsInt; //player_id
        int wins_a = member_node["attacks_won"].AsInt; //scores 
        int losses_a = member_node["attacks_lose"].AsInt;

        int wins_d = member_node["defends_won"].AsInt;//losses
        int losses_d = member_node["defends_lose"].AsInt;

        int isReward = member_node["is_rewarded"].AsInt;

        string PlayerName = member_node["user_name"]; //user name
        string CountryCode = member_node["user_country_code"];
        Member curMember = new Member();
        curMember.PlayerID = player_id;        
        curMember.Losses = losses_a + losses_d;
        curMember.Wins = wins_a + wins_d;
        curMember.Rewarded = isReward;
        curMember._Name = PlayerName;
        UserProfile userProf = new UserProfile();
        userProf.CountryCode = CountryCode;
        curMember.CurrentProfile = userProf;
        return curMember;
    }

    /// <summary>
    /// Marks each listed group available, stores its row id and reputation, then resets the group's
    /// quest availability so ParseQuestList can add quests back.
    /// </summary>
    public void ParseGroupList(JSONNode QuestList)
    {
        for (int i = 0; i < QuestList.Count; i++)
        {
            JSONNode CurNode = QuestList[i];
            int ID = CurNode["id"].AsInt;
            int questGroupId = CurNode["quest_group_id"].AsInt;
            int currentReputation = CurNode["reputation"].AsInt;
            QuestGroup _group = BalanceController.Instance.GetQuestGroup(questGroupId);
            _group.Avaliable = true;
            _group.DynamicID = ID;
            _group.CurrentReputation = currentReputation;
            _group.SetAllNotAvaliable();
        }
    }

    /// <summary>
    /// Links each known quest to its row; quests the server still marks in progress are finished
    /// through FinishQuest(ID, 0, true), and all of them are then stored as not in progress.
    /// </summary>
    public void ParseQuestList(JSONNode QuestList)
    {
        for (int i = 0; i < QuestList.Count; i++)
        {
            JSONNode CurNode = QuestList[i];
            int ID = CurNode["id"].AsInt;
            int QuestID = CurNode["quest_id"].AsInt;
            int inProgressState = CurNode["is_in_progress"].AsInt;//if  in progress then state =1
            int rw_gold = CurNode["reward_gold"].AsInt;
            int rw_gems = CurNode["reward_gems"].AsInt;
            Quest quest = BalanceController.Instance.GetQuest(QuestID);
            if (quest != null)
            {                
                quest.DynamicQuestID = ID;
                if (inProgressState == 1) //if  in progress then state =1
                {
                    ServerController.Instance.FinishQuest(ID, 0, true);
                }
                quest.InProgress = 0;//user is not make this job (cause all quests in list after login is not in progress)
                quest.RewardCrystal = rw_gems;
                quest.RewardGold = rw_gold;
                quest.Avaliable = true;
                // questIndex is 1-based, following list order: the first row gets 1.
                quest.questIndex = i + 1;
                QuestGroup _group = BalanceController.Instance.GetQuestGroup(quest.QuestGroupID);
                _group.AddAvaliable(QuestID);
            }
        }
    }

    /// <summary>
    /// Adds the seconds to the Unix epoch in UTC, then converts to local time; for example, 86400
    /// is midnight on 2 January 1970 UTC, shifted to the device's zone.
    /// </summary>
    public static System.DateTime UnixTimeStampToDateTime(int unixTimeStamp)
    {
        System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime;
    }

    /// <summary>
    /// Same computation as UnixTimeStampToDateTime and returns a DateTime, not a TimeSpan.
    /// </summary>
    public static System.DateTime UnixTimeStampToTimeSpan(int unixTimeStamp)
    {
        System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();

        return dtDateTime;
    }

	/// <summary>
	/// Marks peaceful cities captured, finishes the capture of any city still under attack, and
	/// records the highest city id. For example, ids 1, 3 and 2 give MaxCapturedCity 3.
	/// </summary>
	public void ParseUserCities(JSONNode nodeList) //парсим все уровни планет (звезд)
	{
		int MaxID = 1;

		for (int i = 0; i < nodeList.Count; i++)
		{
			JSONNode planetNode = nodeList[i];

			CityBalance City =ParseCityModel(planetNode);


		    if (City.UnderAttack == 0)
		    {
		        City.Captured = 1;
		    }
		    else
		    {
                Debug.LogWarning("Found city under attack in login, city id: " + City.ID);

		        // The dynamic row id is passed, not the static city id.
		        ServerController.Instance.FinishCityCapture(City.DynamicID,0,true);
		    }

			if (City.ID > MaxID) {
				MaxID = City.ID;
			}

		}
		MaxCapturedCity = MaxID;
		LogController.Log("max:" + MaxCapturedCity, LogController.LogType.Info);
	}

	/// <summary>
	/// Writes the row's dynamic id, attack flag and capture time onto the object GetCityBalance
	/// returns, then attaches any buildings.
	/// </summary>
	public CityBalance ParseCityModel(JSONNode node)
	{
		int dynID = node["id"].AsInt;
		int UID =  node["user_id"].AsInt;
		int CID =  node["city_id"].AsInt;
		int underAttack =  node["is_under_attack"].AsInt;
		int capturedTimestamp =  node["capture_timestamp"].AsInt;

		CityBalance City = BalanceController.Instance.GetCityBalance (CID);
		City.DynamicID = dynID;
		City.UnderAttack = underAttack;
		City.CaptureTime = capturedTimestamp;
	
		//if attacked by ai - then it has enemy data in it:
		JSONNode buildList = node["buildings"];

		if (buildList != null)
		{
			ParseBuildingsInCity(City, buildList, false);
		}
	    return City;
	}

    /// <summary>
    /// With isBuildInCity true, BuildList is treated as one building: j is set to Count, so the
    /// body runs once. For example, with Count 3, j becomes 3, then 4, and the loop ends. If Count
    /// is 0, the body does not run.
    /// </summary>
    public void ParseBuildingsInCity(CityBalance curCity, JSONNode BuildList, bool isBuildInCity = false)
    {
        for (int j = 0; j < BuildList.Count; j++)
        {

            JSONNode buildingNode;
            if (isBuildInCity)
            {
                j = BuildList.Count;
                buildingNode = BuildList;
            }
            else
            {
                buildingNode = BuildList[j];
            }




            CityBuilding cb = new CityBuilding();
            cb.CityDynamicID = buildingNode["city_id"].AsInt;
            cb.BuildingType = buildingNode["building_id"].AsInt;
            cb.DynamicID = buildingNode["id"].AsInt;
            // Every parsed building raises the static per-type BuildingCount by one, so parsing
            // the same city twice counts its buildings twice.
            BalanceController.Instance.GetBuilding(cb.BuildingType).BuildingCount++;

            curCity.AddBuilding(cb);
        }
        // The tutor check runs once after the loop, even when no building was parsed.
        AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_IN, 0, AdditionalTutor.CHECK_TYPE.CHECK_END);
    }

	/// <summary>
	/// Clears and refills the capital buildings, then lets the controller finish any whose upgrades
	/// are done. position_x goes to PlaceID and position_y to Y.
	/// </summary>
	public void ParseCapitalCities(JSONNode nodeList) //парсим все уровни планет (звезд)
	{

        CapitalController.Instance.ClearBuildings();

		for (int i = 0; i < nodeList.Count; i++)
		{
			JSONNode planetNode = nodeList[i];

			CapitalBuilding building = new CapitalBuilding();
			building.DynamicID =  planetNode["id"].AsInt;
			building.UserID = planetNode["user_id"].AsInt;
			building.BuildingID = planetNode["capital_building_id"].AsInt;
			building.Level = planetNode["level"].AsInt;
			building.UpgradeTime=  planetNode["upgrade_timestamp"].AsInt;	

			building.PlaceID = planetNode["position_x"].AsInt;
			building.Y = planetNode["position_y"].AsInt;

            CapitalController.Instance.AddBuilding(building);	           
		}
	    CapitalController.Instance.CheckAndFinishBuildings();
	}

	/// <summary>
	/// Updates an existing building found by dynamic id rather than adding one, then reruns the
	/// finish check.
	/// </summary>
	public void ParseCapitalBuilding(JSONNode node)
	{
		int dynID = node["id"].AsInt;

		CapitalBuilding building = CapitalController.Instance.GetCapitalBuilding(dynID);
		building.Level = node["level"].AsInt;
		building.UpgradeTime=  node["upgrade_timestamp"].AsInt;	
			
		building.PlaceID = node["position_x"].AsInt;
		building.Y = node["position_y"].AsInt;	
        CapitalController.Instance.CheckAndFinishBuildings();
	}

	/// <summary>
	/// Unlike ParseQuestList, this keeps the server's in-progress state; it returns null for an
	/// unknown quest id.
	/// </summary>
	public Quest ParseQuestInfo(JSONNode quest)
	{
		var cur_id = quest["id"].AsInt;
		var quest_id = quest["quest_id"].AsInt;
		var state = quest["is_in_progress"].AsInt;//if  in progress or not

		var gold_reward = quest["reward_gold"].AsInt;
		var crystal_reward = quest["reward_gems"].AsInt;

		Quest q = BalanceController.Instance.GetQuest (quest_id);
		if (q != null) {
			q.DynamicQuestID = cur_id;
			q.InProgress = state; 
			q.RewardGold = gold_reward;
			q.RewardCrystal = crystal_reward;
			return q;
		}
		return null;
	}

    /// <summary>
    /// Adds each spell with its selection state to the player without clearing first, then raises
    /// OnMagicUpdate.
    /// </summary>
    public void ParseMagic(JSONNode Magics)
    {
        for (int i=0; i < Magics.Count; i++)
        {
            JSONNode CurNode = Magics[i];
            int id = CurNode["id"].AsInt;
            int MagicID = CurNode["magic_id"].AsInt;
            int level = CurNode["level"].AsInt;
            int SelectedState = CurNode["is_selected"].AsInt;
            Magic magic = new Magic();
            magic.ID = id;
            magic.MagicID = MagicID;
            magic.Level = level;
            magic.SetSpellState(SelectedState);
            Player.Instance.AddMagic(magic);          
        }
        if (OnMagicUpdate!=null)
        {
            OnMagicUpdate();
        }
    }
    /*
    Clan war info block
    */
    public void ParseMyClanWar(JSONNode node)
    {

        ClanInfo parsed_clan = ParseClanWarModel(node);

        ClanWarController.Instance.Clan1 = parsed_clan;
        ClanWarController.Instance.ClanWarRegistration = parsed_clan.ClanWarRegisterTime;
        ClanWarController.Instance.ClanID1 = (parsed_clan.ClanID);
        ClanWarController.Instance.Glory = (parsed_clan.Glory);
        ClanWarController.Instance.Place = parsed_clan.ClanWarPlace;
        ClanWarController.ClanWarID = parsed_clan.ClanWarID;

    }

    /// <summary>
    /// The row id becomes ClanWarID, clan_rating becomes ClanWarRating and clan_glory becomes
    /// Glory; the name goes through ApplyRTL.
    /// </summary>
    public ClanInfo ParseClanWarModel(JSONNode node)
    {
        int ID = node["id"].AsInt;
        int ClanID = node["clan_id"].AsInt;
        int Glory2 = node["clan_rating"].AsInt;
        int Place = node["place"].AsInt;
        int RegistrateTime = node["registration_timestamp"].AsInt;
        int Level = node["clan_level"].AsInt;
        int MembersCount = node["clan_members_count"].AsInt;
        int Glory = node["clan_glory"].AsInt;
        string Name = TextController.ApplyRTL(node["clan_name"]);
        int CountryID = node["clan_country_id"].AsInt;

        ClanInfo ClanWarInfo = new ClanInfo();
        ClanWarInfo.ClanID = ClanID;

        //1
        ClanWarInfo.ClanWarRegisterTime = RegistrateTime;
        ClanWarInfo.ClanWarRating = Glory2;
        ClanWarInfo.ClanWarPlace = Place;
        ClanWarInfo.ClanWarID = ID;

        //2
        ClanWarInfo.Glory = Glory;
        ClanWarInfo.MembersCount = MembersCount;
        ClanWarInfo.Level = Level;
        ClanWarInfo.Name = Name;
        ClanWarInfo.Country = CountryID;
        return ClanWarInfo;
    }

    /// <summary>
    /// Clears the war fight story and adds every fight; ParseClanWarFight always returns an object.
    /// </summary>
    public void ParseClanWarFights(JSONNode node)
    {
        ClanWarController.Instance.CleanFightStory();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode fight_node = node[i];
            FightInfo fi = ParseClanWarFight(fight_node);
            if (fi != null)
            {
                ClanWarController.Instance.AddFightInfo(fi);
            }
        }
    }

    public FightInfo ParseClanWarFight(JSONNode node)
    {
        return new FightInfo()
        {
            ID = node["id"].AsInt,
            attacker_id = node["attacker_user_id"].AsInt,
            defender_id = node["defender_user_id"].AsInt,
            ClanWarID = node["clan_war_id"].AsInt,
            isWin = node["is_win"].AsInt
        };
    }

    /// <summary>
    /// Each row overwrites LastWarReward, so the last row wins; with two rows, only the second
    /// remains.
    /// </summary>
    public void ParseClanWarReward(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++) {
            JSONNode cwNode = node[i];
            LastReward info = new LastReward ();
            info.RewardDynamicID = cwNode["id"].AsInt;
            info.ClanWarID = cwNode["clan_war_id"].AsInt;
            info.RewardStaticID = cwNode["reward_id"].AsInt;
            info.Rewarded = cwNode["is_rewarded"].AsInt;
            
            ClanWarController.Instance.LastWarReward = info;
        }
    }

    /// <summary>
    /// Rebuilds the war clan list and sorts after each addition. The row for the player's clan is
    /// mirrored into the controller's own-clan fields, but ClanWarID is left as it was.
    /// </summary>
    public void ParseClanWarList(JSONNode node)
    {
        ClanWarController.Instance.ClearClanList();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode cwNode = node[i];
            ClanInfo curClan = ParseClanWarModel(cwNode);
            ClanWarController.Instance.AddClan(curClan);
            if (curClan.ClanID == ClanController.Instance.ClanID)
            {

                ClanWarController.Instance.Clan1 = curClan;
                ClanWarController.Instance.ClanWarRegistration = curClan.ClanWarRegisterTime;
                ClanWarController.Instance.ClanID1 = curClan.ClanID;
                ClanWarController.Instance.Glory = curClan.Glory;
                ClanWarController.Instance.Place = curClan.ClanWarPlace;
            }
            ClanWarController.Instance.SortClanList();
        }
    }
    /// <summary>
    /// Clears the matches, then adds one per row.
    /// </summary>
    public void ParseClanWarMatches(JSONNode node)
    {
        ClanWarController.Instance.ClearMatches();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode cwNode = node[i];            
            ClanWarMatch match = ParseMatch(cwNode);
            ClanWarController.Instance.AddMatch(match);            
        }
    }

    /// <summary>
    /// A side with no entries is passed as null; non-empty sides are deserialized from their JSON
    /// text.
    /// </summary>
    public void ParseRush(JSONNode rushNode)
    {
        RushRes[] attackRushLst = null;
        RushRes[] defenceRushLst = null;//defends
        if (rushNode["attacks"].Count > 0)
        {
            attackRushLst = JsonHelper.FromJson<RushRes>(rushNode["attacks"].ToString());
        }

        if (rushNode["defends"].Count > 0)
        {
            defenceRushLst = JsonHelper.FromJson<RushRes>(rushNode["defends"].ToString());
        }

        Player.rushInfo.SetRushList(attackRushLst,defenceRushLst);
        
    }

    /// <summary>
    /// Maps both sides of a match; names go through ApplyRTL.
    /// </summary>
    public ClanWarMatch ParseMatch(JSONNode thisNode)
    {
        //clan_1_id
        //clan_2_id
        //country_1_id
        //country_2_id
        //is_rewarded
        //is_win
        //name_1
        //name_2
        //score_1_clan
        //score_2_clan
        //user_1_id
        //user_2_id
        ClanWarMatch newMatch = new ClanWarMatch()
        {
            ID = thisNode["id"].AsInt,
            Clan1ID = thisNode["clan_1_id"].AsInt,
            Clan2ID = thisNode["clan_2_id"].AsInt,
            Clan1Score = thisNode["score_1_clan"].AsInt,
            Clan2Score = thisNode["score_2_clan"].AsInt,
            clan1Country = thisNode["country_1_id"].AsInt,
            clan2Country = thisNode["country_2_id"].AsInt,
            clan1Name = TextController.ApplyRTL(thisNode["name_1"]),
            clan2Name = TextController.ApplyRTL(thisNode["name_2"]),
            timestamp = thisNode["timestamp"].AsInt        
        };
        return newMatch;
    }

    /// <summary>
    /// Parses one match and hands it to the controller to update.
    /// </summary>
    public void UpdateMatch(JSONNode thisNode)
    {
        ClanWarMatch match = ParseMatch(thisNode);
        ClanWarController.Instance.UpdateMatch(match);
    }

    /// <summary>
    /// Clears and refills the list; the player's rank, i + 1, is written only when the rating
    /// window exists.
    /// </summary>
    public void ParseTopLevelList(JSONNode list)
    {
        TopLevelList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            JSONNode member_node = list[i];
            RatingMember rm = ParseRatingMember(member_node);
            if (RatingTopWindow.Instance != null)
            {
                if (member_node["user_id"].AsInt == ServerController.UserID)
                {
                    RatingTopWindow.Instance.CurrentRank = i + 1;
                }
            }
            
            TopLevelList.Add(rm);
            
        }
    }

    /// <summary>
    /// ClanName is "-" when clan_id is 0 or less; otherwise it is the RTL-adjusted clan_name.
    /// </summary>
    public RatingMember ParseRatingMember(JSONNode member_node)
    {       
        int dyn_id = member_node["id"].AsInt;
        int user_id = member_node["user_id"].AsInt;
        int glory = member_node["trophies"].AsInt;
        int league_id = member_node["league_id"].AsInt;
        int level = member_node["level"].AsInt;
        string name = member_node["name"];
        int clanID = member_node["clan_id"].AsInt;
        string cCode = member_node["country_code"];     
        RatingMember newOne = new RatingMember();
        newOne.ID = dyn_id;
        newOne.Name = name;
        newOne.Level = level;
        newOne.Throphies = glory;
        newOne.LeagueID = league_id;
        newOne.ClanID = clanID;
        newOne.CountryCode = cCode;

        if (clanID > 0) {
            newOne.ClanName = TextController.ApplyRTL (member_node ["clan_name"]);
        } else {
            newOne.ClanName = "-";
        }
        return newOne;
    }

    /// <summary>
    /// Skips the call when the node's JSON text is empty; otherwise the array is deserialized and
    /// handed to the controller.
    /// </summary>
    public void ParseExpeditions(JSONNode node)
    {
        if(!string.IsNullOrEmpty(node.ToString()))
        {
            ExpeditionController.Instance.SetUserExpeditions(JsonHelper.FromJson<ServerResponces.Expedition>(node.ToString()));
        }
    }

    /// <summary>
    /// Same guard as ParseExpeditions; the commanders are passed to UpdateExpeditionCommanders.
    /// </summary>
    public void ParseExpeditionsCommanders(JSONNode node)
    {
        if(!string.IsNullOrEmpty(node.ToString()))
        {
            ExpeditionController.Instance.UpdateExpeditionCommanders(JsonHelper.FromJson<ServerResponces.ExpeditionCommander>(node.ToString()));
        }
    }
    #endregion
}
