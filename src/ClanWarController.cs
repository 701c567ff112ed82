/*
 * Holds the state of the current clan war: clan ids and scores, the ranked clan list, pending
 * clans, matches and the fight history. RefreshUnitedList runs on ServerController.OnClanWarUpdate
 * and merges the player's clan members from ClanController with the enemy list filled by
 * FillEnemyList. UpdateFightCount then replays FightHistory to rebuild each member's wins, losses
 * and attacks and the clan fight totals, before the list is sorted and OnDataUpdate is raised.
 * Phase and ClanWarID decide whether a war is running, started or finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClanWarController : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of RefreshUnitedList and skipped when nothing is subscribed.
    /// </summary>
    public static Action OnDataUpdate;
    public static ClanWarController Instance;
    public int ClanID1;
    public int ClanID2;
    public int Glory;
    public int ClanWarStartTime;
    public int ClanWarRegistration;
    public int Place;
    public ClanInfo Clan1;
    public ClanInfo Clan2;
    public int Clan1Score = 0;
    public int Clan2Score = 0;

    public int Clan1Fights = 0;
    public int Clan2Fights = 0;

    public int PlayerBattlesCount = 0;

    public List<ClanMember> MemberList = new List<ClanMember>();
    public static bool HasWar = false;
    public LastReward LastWarReward;


    private ClanWarComparer ComparerWar = new ClanWarComparer();
    private WarComparer ClanListComparer = new WarComparer();
    private FightComparer ComparerFights = new FightComparer();

    public List<FightInfo> FightHistory = new List<FightInfo>();
    /// <summary>
    /// Holds only the fights this user attacked in; CheckCompleteFightCount counts them.
    /// </summary>
    public List<FightInfo> MyFightStory = new List<FightInfo>();

    public IndexedDictionary ClanWarList = new IndexedDictionary();

    public IndexedDictionary PendingList = new IndexedDictionary();

    public List<ClanInfo> ClanWarPlaces = new List<ClanInfo>();

    public List<ClanWarMatch> MatchList = new List<ClanWarMatch>();

    public static BattleButtonState BattleButtonStatus = BattleButtonState.Info;

    public static int ClanWarID = 0;

    /// <summary>
    /// A value of 2 or more with both clan ids set means the war has started, and 3 or more means
    /// it has finished.
    /// </summary>
    public int Phase = 1;

    public static int MaxClanWarBattles = 6;

    private int TopCount = 30;

    public List<ClanMember> Clan1MemberList = new List<ClanMember>();
    public List<ClanMember> Clan2MemberList = new List<ClanMember>();

    /// <summary>
    /// Maps PlayerID to member so fight participants can be resolved; when an id repeats, the first
    /// member added keeps it.
    /// </summary>
    public Dictionary<int, ClanMember> MemberHash = new Dictionary<int, ClanMember>();


    void Awake()
    {
        // Only the first instance becomes Instance, and later ones leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        ServerController.OnClanWarUpdate += RefreshUnitedList;
    }

    public void RequestListUpdate()
    {
        ServerController.Instance.ClanWarList(1, TopCount);
    }

    public ClanWarMatch GetMatchWithClan(int ClanID)
    {
        foreach (ClanWarMatch match in MatchList)
        {
            if (match.Clan1ID == ClanID || match.Clan2ID == ClanID)
            {
                return match;
            }
        }

        return null;
    }

    public ClanMember GetEnemyAtIndex(int index)
    {
        if (index >= 0 && index < Clan2MemberList.Count)
        {
            return Clan2MemberList[index];
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the enemy list from OnlineBuffer's other clan members, in dictionary enumeration
    /// order.
    /// </summary>
    public void FillEnemyList()
    {
        Clan2MemberList.Clear();

        Dictionary<int, ClanMember> temp = OnlineBuffer.Instance.OtherClanMembers;
        foreach (KeyValuePair<int, ClanMember> pair in temp)
        {
            Clan2MemberList.Add(pair.Value);
        }
    }


    /// <summary>
    /// If match.Clan1ID equals ClanID1 the enemy is Clan2ID; in every other case Clan1ID is
    /// returned.
    /// </summary>
    public int GetEnemyID(ClanWarMatch match)
    {
        int enemyID = 0;

        if (ClanID1 == match.Clan1ID)
        {
            enemyID = match.Clan2ID;
        }
        else
        {
            enemyID = match.Clan1ID;
        }
        return enemyID;
    }

    public void ClearClanList()
    {
        ClanWarList.Clear();
        ClanWarPlaces.Clear();
        PendingList.Clear();
    }

    public void ClearMatches()
    {
        MatchList.Clear();
    }

    public int GetClanWarListCount()
    {
        return ClanWarList.Count;
    }

    /// <summary>
    /// Each clan goes into the id-keyed ClanWarList and also into ClanWarPlaces, which SortClanList
    /// orders with WarComparer for access by index.
    /// </summary>
    public void AddClan(ClanInfo clan)
    {
        ClanWarList.Add(clan.ClanID, clan);
        Debug.Log("Add Place:" + clan.ClanWarPlace);
        ClanWarPlaces.Add(clan);
    }

    public void AddPendingClan(ClanInfo clan)
    {
        PendingList.Add(clan.ClanID, clan);
        Debug.Log("Add Pending Clan:" + clan.ClanID);
    }

    public ClanInfo getPendingClan(int ClanID)
    {
        if (PendingList.ContainsKey(ClanID))
        {
            return (ClanInfo)PendingList[ClanID];
        }
        return null;
    }

    public void SortClanList()
    {
        ClanWarPlaces.Sort(ClanListComparer);
    }

    public ClanInfo GetClanAtIndex(int index)
    {
        if (index >= 0 && index < ClanWarPlaces.Count)
        {
            return ClanWarPlaces[index];
        }
        return null;
    }

    public ClanInfo GetClanWarAtIndex(int id)
    {
        return (ClanInfo)ClanWarList.ElementAtIndex(id);
    }

    public ClanInfo GetClanWithID(int id)
    {
        if (ClanWarList.ContainsKey(id))
        {
            return (ClanInfo)ClanWarList[id];
        }
        Debug.Log("Clan not finded");
        return null;
    }

    public ClanWarMatch GetClanWarMatchAtIndex(int id)
    {
        if (id >= 0 && id < MatchList.Count)
        {
            ClanWarMatch match = MatchList[id];
            return match;
        }
        return null;
    }

    public int ClanWarMatchesCount()
    {
        return MatchList.Count;
    }
    public void AddMatch(ClanWarMatch match)
    {
        MatchList.Add(match);
    }

    /// <summary>
    /// Replaces the first match with the same ID in place, and does nothing when the ID is unknown.
    /// </summary>
    public void UpdateMatch(ClanWarMatch NewMatch)
    {
        int index = 0;
        foreach (ClanWarMatch match in MatchList)
        {
            if (match.ID == NewMatch.ID)
            {
                MatchList[index] = NewMatch;
                return;
            }
            index++;
        }
    }

    public void RefreshUnitedList()
    {
        Debug.Log("Refresh United List");
        MemberList.Clear();
        MemberHash.Clear();

        // Counters are zeroed while merging, and UpdateFightCount then rebuilds them from
        // FightHistory.
        Clan1MemberList = ClanController.Instance.MemberList;

        foreach (ClanMember member in Clan1MemberList)
        {
            member.ClanWarLooses = 0;
            member.ClanWarWins = 0;
            member.FightPerformed = 0;

            MemberList.Add(member);
            if (!MemberHash.ContainsKey(member.PlayerID))
            {
                MemberHash.Add(member.PlayerID, member);
            }
        }

        foreach (ClanMember mem in Clan2MemberList)
        {
            mem.ClanWarLooses = 0;
            mem.ClanWarWins = 0;
            mem.FightPerformed = 0;

            // A member present in both lists is added to MemberList twice but hashed only once.
            MemberList.Add(mem);
            if (!MemberHash.ContainsKey(mem.PlayerID))
            {
                MemberHash.Add(mem.PlayerID, mem);
            }
        }

        UpdateFightCount();
        MemberList.Sort(ComparerWar);

        if (OnDataUpdate != null)
        {
            OnDataUpdate();
        }
    }

    public bool IsHasClanWarNow()
    {
        return ClanWarID > 0;
    }

    public int GetPhase()
    {
        return Phase;
    }   

    public ClanMember getMember(int index)
    {
        if (index >= 0 && index < MemberList.Count)
        {
            return MemberList[index];
        }
        return null;
    }

    public int GetMemberCount()
    {
        return MemberList.Count;
    }

    /// <summary>
    /// Fights where this user attacked are also kept in MyFightStory.
    /// </summary>
    public void AddFightInfo(FightInfo info)
    {
        FightHistory.Add(info);
        if (info.attacker_id == ServerController.UserID)
        {
            MyFightStory.Add(info);
        }
    }

    /// <summary>
    /// True while the user still has attacks left, meaning fewer than MaxClanWarBattles (6) and
    /// fewer than the number of enemies. With 4 enemies and 4 attacks made, it returns false.
    /// </summary>
    public bool CheckCompleteFightCount()
    {
        return MyFightStory.Count < MaxClanWarBattles && MyFightStory.Count < Clan2MemberList.Count;
    }

    public void CleanFightStory()
    {
        FightHistory.Clear();
        MyFightStory.Clear();
    }

    public void SortFights()
    {
        FightHistory.Sort(ComparerFights);
    }

    public bool isWarFinished()
    {
        return Phase >= 3;
    }

    public bool isWarStarted()
    {
        return Phase >= 2 && ClanID1 > 0 && ClanID2 > 0;
    }
    public int GetClanBattleMax()
    {
        int playerBattles = GetPlayerBattlesMax();

        int maxVal = playerBattles * (Clan1MemberList.Count);
        return maxVal;
    }

    /// <summary>
    /// Own members plus enemy members minus one: with 10 and 8 members this is 17, and
    /// GetClanBattleMax gives 17*10 = 170.
    /// </summary>
    public int GetPlayerBattlesMax()
    {
        int Count1 = Clan1MemberList.Count;
        int Count2 = Clan2MemberList.Count;

        int maxVal = Count1 + Count2 - 1;
        return maxVal;
    }

    /// <summary>
    /// Recounts from FightHistory before returning, so the value is never stale.
    /// </summary>
    public int GetBattlesPlayed()
    {
        UpdateFightCount();
        return PlayerBattlesCount;
    }

    /// <summary>
    /// Any isWin other than 1 counts as a loss.
    /// </summary>
    public void SetResult(ClanMember member, int isWin)
    {
        if (isWin == 1)
        {
            member.ClanWarWins++;
        }
        else
        {
            member.ClanWarLooses++;
        }
    }

    public void UpdateFightCount()
    {
        int Fights1 = 0;
        int Fights2 = 0;
        PlayerBattlesCount = 0;

        // Counters are reset first, so repeated calls don't double count.
        foreach (ClanMember member in MemberHash.Values)
        {
            member.ClanWarLooses = 0;
            member.ClanWarWins = 0;
            member.FightPerformed = 0;
        }

        for (int i = 0; i < FightHistory.Count; i++)
        {
            FightInfo info = FightHistory[i];
            // Fights where either player is missing from MemberHash are skipped entirely.
            if (MemberHash.ContainsKey(info.attacker_id) && MemberHash.ContainsKey(info.defender_id))
            {
                ClanMember member1 = MemberHash[info.attacker_id];
                ClanMember member2 = MemberHash[info.defender_id];

                // The attacker's clan decides which clan total the fight counts towards.
                if (member1.ClanID == ClanID1)
                {
                    Fights1++;
                }
                else if (member1.ClanID == ClanID2)
                {
                    Fights2++;
                }

                // isWin is read from the attacker's side: 1 gives the attacker a win and the
                // defender a loss.
                if (info.isWin == 1)
                {
                    member1.ClanWarWins++;
                    member2.ClanWarLooses++;
                }
                else
                {
                    member1.ClanWarLooses++;
                    member2.ClanWarWins++;
                }

                if (member1.PlayerID == ServerController.UserID)
                {
                    PlayerBattlesCount++;
                }

                // FightPerformed counts attacks made, not defences.
                member1.FightPerformed++;
            }
        }

        Clan1Fights = Fights1;
        Clan2Fights = Fights2;
    }

    public bool IsFightsAvaliable()
    {
        return true;
    }

    /// <summary>
    /// Returns true with result 0 when the last reward is unclaimed, false with 1 when it was
    /// already claimed, and false with 2 when there is no reward record.
    /// </summary>
    public bool IsRewardReady(out int result)
    {
        result = 0;
        bool avaliable = false;

        LastReward reward = ClanWarController.Instance.LastWarReward;

        if (reward != null)
        {
            if (reward.Rewarded == 0)
            {
                avaliable = true;
                result = 0;
            }
            else
            {
                result = 1;
            }
        }
        else
        {
            result = 2; 
        }


        return avaliable;
    }
}
