/*
 * Tracks the player's tournament: static phase and reward fields, a joined flag, a fight history
 * and a member ranking built on demand from OnlineBuffer's member table. Server league updates are
 * relayed to the static OnLeagueUpdate event. Member queries go through GetSortedMembers, which
 * re-sorts only when the table object or its count changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// State of the player's tournament: members and their places, phase timers, fight history.
public class LeagueController : MonoBehaviour
{
    public static LeagueController Instance;

    public static Action OnLeagueUpdate;

    public static int TournamentState;
    public static int LeagueTime;
    public static bool RewardCollected;
    public static int LastLeagueID;
    public static int LastLeaguePlace;

    // Each basic league has three divisions: league ids 1-3 are league 1, 4-6 league 2 ...
    private const int DivisionCount = 3;

    private bool joined;
    private List<FightInfo> fights = new List<FightInfo>();
    private List<Member> sortedMembers = new List<Member>();
    private Dictionary<int, Member> sortedFrom;

    void Awake()
    {
        Instance = this;
        // Subscribed here and removed in OnDestroy, so a destroyed controller is not called by
        // later server updates.
        ServerController.OnLeagueUpdate += LeagueUpdated;
    }

    void OnDestroy()
    {
        ServerController.OnLeagueUpdate -= LeagueUpdated;
    }

    void LeagueUpdated()
    {
        if (OnLeagueUpdate != null)
            OnLeagueUpdate();
    }

    public static int GetBasicLeague(int leagueID)
    {
        // Example: ids 1-3 give 1 and id 4 gives (3 / 3) + 1 = 2; ids below 1 are clamped to 1, so
        // they count as league 1.
        return (Math.Max(leagueID, 1) - 1) / DivisionCount + 1;
    }

    public static int GetDivision(int leagueID)
    {
        if (leagueID <= 0) return 0;
        // Id 5 gives (4 % 3) + 1 = 2, the second division; non-positive ids give 0.
        return (leagueID - 1) % DivisionCount + 1;
    }

    public void JoinOk()
    {
        joined = true;
    }

    public bool isJoined()
    {
        // Both the JoinOk flag and a positive Player.LeagueID are needed; FinishTournament clears
        // the flag.
        return joined && Player.LeagueID > 0;
    }

    public void FinishTournament()
    {
        RewardCollected = true;
        joined = false;
    }

    public bool HasDefenceArmy()
    {
        return Player.UserTournamentDefenceUnits.Count > 0;
    }

    // Command points of the saved defence army.
    public int GetTournamentDefPoints()
    {
        int points = 0;
        foreach (var unit in Player.UserTournamentDefenceUnits)
        {
            UnitInfo info = BalanceController.Instance.GetUnitInfo(unit.Value.unitID);
            // A unit id missing from the regular units is looked up among premium units; ids found
            // in neither add nothing.
            if (info == null)
                info = BalanceController.Instance.GetPremiumUnit(unit.Value.unitID);
            if (info != null)
                points += info.def_command_points;
        }
        return points;
    }

    // Seconds left in the current phase: phase 1 runs from the start for LeaguePhase1Time, phase 2 then for LeaguePhase2Time.
    public int GetLeagueTimer()
    {
        int end;
        // Example: start 1000, phase 1 lasting 3600, server time 2000 gives 2600; past the end or
        // in another state it gives 0.
        if (TournamentState == 1)
            end = LeagueTime + BalanceController.LeaguePhase1Time;
        else if (TournamentState == 2)
            end = LeagueTime + BalanceController.LeaguePhase1Time + BalanceController.LeaguePhase2Time;
        else
            return 0;
        return Math.Max(0, end - TimeController.ServerTime);
    }

    public int GetMemberCount()
    {
        return GetSortedMembers().Count;
    }

    public Member getMember(int index)
    {
        List<Member> members = GetSortedMembers();
        if (index < 0 || index >= members.Count) return null;
        return members[index];
    }

    // 1-based place of the user in the tournament, 0 when he is not in it.
    public int GetPlayerPlace(int userID)
    {
        List<Member> members = GetSortedMembers();
        for (int i = 0; i < members.Count; i++)
        {
            if (members[i].PlayerID == userID)
                return i + 1;
        }
        return 0;
    }

    // Members by wins, then fewest losses.
    List<Member> GetSortedMembers()
    {
        Dictionary<int, Member> members = OnlineBuffer.Instance.LeagueMembers;
        // The cache is rebuilt when OnlineBuffer supplies a different dictionary or its count
        // changed; edits that keep the same object and count keep the old order.
        if (!ReferenceEquals(members, sortedFrom) || sortedMembers.Count != members.Count)
        {
            sortedFrom = members;
            sortedMembers = new List<Member>(members.Values);
            sortedMembers.Sort((a, b) =>
            {
                if (a.Wins != b.Wins) return b.Wins.CompareTo(a.Wins);
                if (a.Losses != b.Losses) return a.Losses.CompareTo(b.Losses);
                // Equal wins and losses fall back to player id, so the order is the same on every
                // rebuild.
                return a.PlayerID.CompareTo(b.PlayerID);
            });
        }
        return sortedMembers;
    }

    public LeagueReward getRewardInfo(int leagueID, int place)
    {
        LeagueReward reward = new LeagueReward();
        LeagueInfo info = BalanceController.Instance.GetLeagueInfo(leagueID);
        if (info == null) return reward;
        if (place == 1)
        {
            reward.donate_currency = info.Place1Donate;
            reward.provision = info.Place1Provision;
        }
        else if (place == 2)
        {
            reward.donate_currency = info.Place2Donate;
            reward.provision = info.Place2Provision;
        }
        else if (place == 3)
        {
            reward.donate_currency = info.Place3Donate;
            reward.provision = info.Place3Provision;
        }
        else
        {
            // Place 0 or any place past 3 gets the other-places reward.
            reward.donate_currency = info.PlaceOtherDonate;
            reward.provision = info.PlaceOtherProvision;
        }
        return reward;
    }

    public int getNextLeague(int leagueID)
    {
        // At the last league, where balance data has no next id, the same id comes back.
        return BalanceController.Instance.GetLeagueInfo(leagueID + 1) != null ? leagueID + 1 : leagueID;
    }

    // Each other member can be attacked once per tournament.
    public int GetBattlesLeft()
    {
        int attacks = 0;
        foreach (FightInfo fight in fights)
        {
            if (fight.attacker_id == ServerController.UserID)
                attacks++;
        }
        // Counts fights where the user was the attacker; with 8 members and 3 attacks, 8 - 1 - 3 =
        // 4 remain, never below zero.
        return Math.Max(0, GetMemberCount() - 1 - attacks);
    }

    public void CleanFightStory()
    {
        fights.Clear();
    }

    public void AddFightInfo(FightInfo fight)
    {
        fights.Add(fight);
    }

    // Latest fight first.
    public void SortFights()
    {
        // Sorts descending by timestamp; AddFightInfo does not sort, so call this after adding
        // fights.
        fights.Sort((a, b) => b.timestamp.CompareTo(a.timestamp));
    }
}
