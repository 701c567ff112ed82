/*
 * Holds the game's balance tables in one scene-wide singleton, mostly as dictionaries keyed by ID,
 * and answers lookups against them. Most getters return null for an unknown ID, but
 * GetScienceSize, the two-argument GetGeneralUpgrade and GetCurrentMagicUpgrade index directly and
 * throw instead. The Add methods mostly skip duplicate IDs; AddMagic overwrites and
 * AddGeneralBranch throws. Several checks combine these tables with live state from
 * CapitalController and Player, such as the current building levels and learned upgrades, to
 * decide what is unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BalanceController : MonoBehaviour
{
    public static BalanceController Instance;

    public Dictionary<int, LevelInfo> LevelList = new Dictionary<int, LevelInfo>();
    public Dictionary<int, BuildingInfo> BuildingList = new Dictionary<int, BuildingInfo>();
    public Dictionary<int, PriceList> BuildingPrices = new Dictionary<int, PriceList>();
    public Dictionary<int, ConditionInfo> ConditionList = new Dictionary<int, ConditionInfo>();
    public Dictionary<int, RewardInfo> RewardList = new Dictionary<int, RewardInfo>();
    public Dictionary<int, TaxInfo> TaxList = new Dictionary<int, TaxInfo>();
    public Dictionary<int, CityBalance> GlobalCityList = new Dictionary<int, CityBalance>();
    public Dictionary<int, IslandInfo> GlobalIslandList = new Dictionary<int, IslandInfo>();
    public Dictionary<int, CapitalBuildingInfo> CapitalBuildings = new Dictionary<int, CapitalBuildingInfo>();
    public Dictionary<int, CapitalBuildingStatInfo> CapitalStats = new Dictionary<int, CapitalBuildingStatInfo>();
    public List<CapitalBuildingPrice> CapitalPrices = new List<CapitalBuildingPrice>();
    public Dictionary<int, QuestGroup> QuestGroupList = new Dictionary<int, QuestGroup>();
    public Dictionary<int, Quest> QuestList = new Dictionary<int, Quest>();
    public Dictionary<int, UnitInfo> UnitsList = new Dictionary<int, UnitInfo>();
    public Dictionary<int, UnitInfo> DonateUnits = new Dictionary<int, UnitInfo>();
    /// <summary>
    /// Filled by GetAviableUnits from UnitsList and only ever added to, so units stay listed once
    /// they have been unlocked.
    /// </summary>
    public Dictionary<int, UnitInfo> AviableUnits = new Dictionary<int, UnitInfo>();
    public List<QuestPointLimit> QuestPointLimits = new List<QuestPointLimit>();
    public Dictionary<int, UnitStat> StatList = new Dictionary<int, UnitStat>();
    public Dictionary<int, UnitStat> ScienceStatList = new Dictionary<int, UnitStat>();
    public List<SpeedUpInfo> SpeedUpList = new List<SpeedUpInfo>();
    public Dictionary<int, LeagueInfo> LeagueList = new Dictionary<int, LeagueInfo>();
    public Dictionary<string, float> ConstantList = new Dictionary<string, float>();
    public Dictionary<int, ClanLevelInfo> ClanLevels = new Dictionary<int, ClanLevelInfo>();
    public List<ClanWarBattleReward> ClanBattleRewardList = new List<ClanWarBattleReward>();
    public List<ClanWarReward> ClanWarRewardList = new List<ClanWarReward>();
    public List<Tutorial> advTutorial = new List<Tutorial>();
    public Dictionary<int, GeneralScienceBranch> GeneralScience = new Dictionary<int, GeneralScienceBranch>();
    /// <summary>
    /// Caches each branch's upgrade count at the moment the branch is added; it is not refreshed if
    /// the branch changes later.
    /// </summary>
    public Dictionary<int, int> GeneralScienceSize = new Dictionary<int, int>();
    public Dictionary<int, GeneralUpgrade> CommonScienceUpgrades = new Dictionary<int, GeneralUpgrade>();
    public Dictionary<int, WarScienceBranch> WarScience = new Dictionary<int, WarScienceBranch>();

    /// <summary>
    /// isUnitReady accepts exactly the IDs listed here, 1 through 29.
    /// </summary>
    public static List<int> ReadyUnits = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29 };

    /// <summary>
    /// With this array empty, IsUnitUsable returns true for every ID.
    /// </summary>
    private int[] ExcludedIDs = new int[0];

    public bool IsUnitUsable(int ID)
    {
        foreach (int e in ExcludedIDs)
        {
            if (ID == e)
            {
                return false;
            }
        }
        return true;
    }

    public Dictionary<int, Magic> Magics = new Dictionary<int, Magic>();
    public List<Magic> MagicsList = new List<Magic>();

    public Dictionary<int, FightControl> FightControls = new Dictionary<int, FightControl>();
    public Dictionary<int, int> StorilyneIDS = new Dictionary<int, int>();
    public Dictionary<int, int> storylineIslandsCheckpoints = new Dictionary<int, int>();

    /// <summary>
    /// PVPCommandPoints starts at 200; every other static here starts at the int default of 0 until
    /// something assigns it.
    /// </summary>
    public static int LeaguePhase1Time,
                    LeaguePhase2Time,
                    LeagueMinMembers,
                    LeagueMaxMembers,
                    LeagueFightWinExp,
                    LeaguePlace1Exp,
                    LeaguePlace2_3Exp,
                    ClanCreatePrice,
                    ClanInTopCount,
                    ClanLeaveTimeout,
                    QuestPointGenPeriod,
                    CLAN_WAR_GROUP_CLANS_COUNT,
                    DEFAULT_CLAN_WAR_CLAN_RATING,
                    CLAN_WAR_PHASE_SEARCH,
                    CLAN_WAR_PHASE_FIGHT,
                    CLAN_WAR_OPPONENTS_RANGE,
                    TAX_MIN_TIME_PAST,
                    PVPCommandPoints = 200,
                    RUSH_RESEARCH_COST;

    void Awake()
    {
        // Only the first instance becomes Instance. Later ones only log, so every caller keeps
        // using the first.
        if (Instance == null)
        {
            LogController.Log("First Balance Instance", LogController.LogType.Info);

            Instance = this;
        }
        else
        {
            LogController.Log("Second Balance Instance", LogController.LogType.Info);
        }
    }

    public LevelInfo GetLevel(int level)
    {
        if (LevelList.ContainsKey(level))
        {
            return LevelList[level];
        }
        return null;
    }

    /// <summary>
    /// Sums the captured count reported by every island, so the total spans all islands, not only
    /// the player's current one.
    /// </summary>
    public int GetCityCount()
    {
        Dictionary<int, IslandInfo> CityList = GlobalIslandList;
        int count = 0;

        foreach (KeyValuePair<int, IslandInfo> Set in CityList)
        {
            count += Set.Value.getCapturedCount();
        }

        return count;
    }

    /// <summary>
    /// Groups unit IDs in blocks: 1–8 gives 1, 9–16 gives 2, 17–24 gives 3 and 25–29 gives 4. For
    /// example, 20 gives 3. IDs outside 1–29 keep the starting value of 1.
    /// </summary>
    public int GetHireType(int unit_id)
    {
        int HireType = 1;

        if (unit_id <= 8)
        {
            HireType = 1;
        }
        else if (unit_id <= 16)
        {
            HireType = 2;
        }
        else if (unit_id <= 24)
        {
            HireType = 3;
        }
        else if (unit_id <= 29)
        {
            HireType = 4;
        }

        return HireType;
    }

    /// <summary>
    /// Needs unit_id to exist in UnitsList, since Info is used without a null check. Returns true
    /// only when the unlock condition exists, the capital has its building, and that building's
    /// level is at least the required level.
    /// </summary>
    public bool IsUnitOpened(int UnitID)
    {
        UnitInfo Info = GetUnitInfo(UnitID);
        ConditionInfo CondInfo = getConditionInfo(Info.unlock_condition_id);

        if (CondInfo != null) {
            CapitalBuilding Build = CapitalController.Instance.GetBuilding(CondInfo.CapitalBuildingID);

            if (Build != null)
            {
                if (Build.Level >= CondInfo.CapitalBuildingLevel)
                {
                    return true;
                }
            }

        }
        return false;
    }

    public bool isUnitReady(int UnitID){
        return ReadyUnits.Contains(UnitID);
    }

    public void AddLevel(LevelInfo info)
    {
        if (!LevelList.ContainsKey(info.Level))
        {
            LevelList.Add(info.Level, info);
        }
    }

    public void AddBuilding(BuildingInfo info)
    {
        if (!BuildingList.ContainsKey(info.ID))
        {
            BuildingList.Add(info.ID, info);
        }
    }

    public BuildingInfo GetBuilding(int id)
    {
        if (BuildingList.ContainsKey(id))
        {
            return BuildingList[id];
        }

        return null;
    }

    /// <summary>
    /// Delegates to the building's PriceList, passing count, so the price can depend on how many of
    /// that building are involved.
    /// </summary>
    public BuildingPrice GetBuildingPrice(int build_id, int count)
    {
        if (BuildingPrices.ContainsKey(build_id))
        {
            PriceList list = BuildingPrices[build_id];
            BuildingPrice price = list.GetPrice(count);
            return price;
        }

        return null;
    }

    public CityBalance GetCityBalance(int CityID)
    {
        if (GlobalCityList.ContainsKey(CityID))
        {
            return GlobalCityList[CityID];
        }

        return null;
    }

    public IslandInfo GetIsland(int ID)
    {
        if (GlobalIslandList.ContainsKey(ID))
        {
            return GlobalIslandList[ID];
        }

        return null;
    }

    /// <summary>
    /// Picks the first price bracket whose TimeFrom..TimeTo range holds time, with both ends
    /// inclusive. For example, a time of 500 inside a 0–600 bracket returns that bracket's price. A
    /// time outside every bracket falls back to the last entry, so the list must not be empty.
    /// </summary>
    public int GetSpeedUpPrice(float time)
    {

        foreach (CapitalBuildingPrice Info in CapitalPrices)
        {
            if (time >= Info.TimeFrom && time <= Info.TimeTo)
            {
                return Info.Price;
            }
        }

        return CapitalPrices[CapitalPrices.Count - 1].Price;
    }

    public LeagueInfo GetLeagueInfo(int league_id)
    {
        if (LeagueList.ContainsKey(league_id))
        {
            return LeagueList[league_id];
        }
        return null;
    }

    public int GetLeagueCount()
    {
        return LeagueList.Count;
    }

    public UnitInfo GetPremiumUnit(int ID)
    {
        if (DonateUnits.ContainsKey(ID))
        {
            return DonateUnits[ID];
        }

        return null;
    }

    public Quest GetQuest(int ID)
    {
        if (QuestList.ContainsKey(ID))
        {
            return QuestList[ID];
        }

        return null;
    }

    public CapitalBuildingInfo GetCapitalBuilding(int ID)
    {
        if (CapitalBuildings.ContainsKey(ID))
        {

            return CapitalBuildings[ID];
        }

        return null;
    }

    public QuestGroup GetQuestGroup(int ID)
    {
        if (QuestGroupList.ContainsKey(ID))
        {
            return QuestGroupList[ID];
        }
        return null;
    }

    public int GetAvaliableQuestGroupCount()
    {
        int i = 0;
        foreach (KeyValuePair<int, QuestGroup> group in QuestGroupList)
        {
            if (group.Value.Avaliable)
            {
                i++;
            }
        }
        return i;
    }

    /// <summary>
    /// Re-checks every unit against IsUnitUsable and IsUnitOpened and adds newly unlocked ones, so
    /// it can be called again after a building upgrade without creating duplicates.
    /// </summary>
    public void GetAviableUnits()
    {
        foreach (KeyValuePair<int, UnitInfo> unit in UnitsList)
        {
            int id = unit.Value.ID;

            if (IsUnitUsable(id)) {

                if (IsUnitOpened(id)) {
                    if (!AviableUnits.ContainsKey(id)){
                        AviableUnits.Add(id,unit.Value);
                    }
                }
            }


        }
    }

    /// <summary>
    /// Uses the same inclusive bracket search as GetSpeedUpPrice, but an unmatched time falls back
    /// to the first entry instead of the last.
    /// </summary>
    public SpeedUpInfo GetSpeedUpInfo(int time_left)
    {

        foreach (SpeedUpInfo Info in SpeedUpList)
        {
            if (time_left >= Info.TimeFrom && time_left <= Info.TimeTo)
            {
                return Info;
            }
        }

        return SpeedUpList[0];
    }

    public UnitInfo GetUnitInfo(int unit_id)
    {
        if (UnitsList.ContainsKey(unit_id))
        {
            return UnitsList[unit_id];
        }
        return null;
    }
    
    public RewardInfo getRewardInfo(int reward_id)
    {
        if (RewardList.ContainsKey(reward_id))
        {
            return RewardList[reward_id];
        }
        return null;
    }
	
	/// <summary>
	/// Returns null for an unknown ID, which callers such as IsUnitOpened rely on to treat a unit
	/// as locked.
	/// </summary>
	public ConditionInfo getConditionInfo(int condition_id){
		if(!ConditionList.ContainsKey(condition_id))
		return null;
		
		return ConditionList[condition_id];
	}

    /// <summary>
    /// Unlike the other Add methods, this one replaces an existing entry, so reloading magic data
    /// updates it in place.
    /// </summary>
    public void AddMagic(Magic magic)
    {
        if (!Magics.ContainsKey(magic.ID))
        {
            Magics.Add(magic.ID, magic);
        }
        else
        {
            Magics[magic.ID] = magic;
        }
    }

    public Magic GetMagic(int ID)
    {
        if (Magics.ContainsKey(ID))
        {
            return Magics[ID];
        }

        return null;
    }

    /// <summary>
    /// Logs separately whether the magic itself or only the requested level is missing, and returns
    /// null in both cases.
    /// </summary>
    public MagicUpgrade GetMagicUpgrade(int ID, int Level)
    {
        if (Magics.ContainsKey(ID))
        {
            if (Magics[ID].upgrades.ContainsKey(Level))
            {
                return Magics[ID].upgrades[Level];
            }
            Debug.Log("No such magic upgrade in balance controller, ID: " + ID + ", Level: " + Level);
            return null;
        }
        Debug.Log("No such magic in balance controller, ID: " + ID);

        return null;
    }

    /// <summary>
    /// Looks up the player's own copy of the magic and uses its MagicID and Level to find the
    /// upgrade. The player's MagicID must exist in Magics, because it is indexed without a check.
    /// </summary>
    public MagicUpgrade GetCurrentMagicUpgrade(int ID)
    {
        if (Player.Instance.PlayerMagic.ContainsKey(ID)) {
            Magic PlayerMagic = Player.Instance.PlayerMagic[ID];
            if (Magics[PlayerMagic.MagicID].upgrades.ContainsKey(PlayerMagic.Level))
            {
                return Magics[PlayerMagic.MagicID].upgrades[PlayerMagic.Level];
            }
            return null;
        }

        Debug.LogWarning("There is no such magic in Player Class (RequestID " + ID + ")");

        return null;
    }

    public ClanLevelInfo GetClanLevel(int level)
    {
        if (ClanLevels.ContainsKey(level))
        {
            return ClanLevels[level];
        }
        return null;
    }

    /// <summary>
    /// Uses the same ID blocks as GetHireType: 1–8 gives 1, 9–16 gives 2, 17–24 gives 3 and 25–29
    /// gives 4.
    /// </summary>
    public int GetUnitType(int ID)
    {
        int Type = 0;

        if (ID > 0 && ID < 9)
        {
            Type = 1;
        }
        else if (ID > 8 && ID < 17)
        {
            Type = 2;
        }
        else if (ID > 16 && ID < 25)
        {
            Type = 3;
        }
        else if (ID > 24 && ID < 30)
        {
            Type = 4;
        }
        else if (ID < 29)
        {
            Type = 5;
            LogController.Log("WARNING, UnitType: "+Type, LogController.LogType.Warning);
        }

        return Type;
    }

    /// <summary>
    /// Linear search that returns the first tutorial with a matching ID, or null if none matches.
    /// </summary>
    public Tutorial getTutorByID(int id){
        for(int i = 0; i < advTutorial.Count; i++){
            if(advTutorial[i].ID == id){
                return advTutorial[i];
            }
        }
        
        return null;
    }

    /// <summary>
    /// Removes only the first tutorial with this ID and then stops.
    /// </summary>
    public void deleteByID(int id){
        for(int i = 0; i < advTutorial.Count;i++){
            if(advTutorial[i].ID == id){
                advTutorial.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Flags only the first matching tutorial; any later entries with the same ID are left
    /// unchanged.
    /// </summary>
    public void setAsWaiting(int id){
        for(int i = 0; i < advTutorial.Count;i++){
            if(advTutorial[i].ID == id){
                advTutorial[i].isWaitForReward = true;
                break;
            }
        }
    }

    /// <summary>
    /// Uses Dictionary.Add, so adding a branch whose ID is already present throws. Null branches
    /// are ignored.
    /// </summary>
    public void AddGeneralBranch(GeneralScienceBranch branch)
    {
        if (branch != null)
        {
            GeneralScience.Add(branch.ID, branch);
            GeneralScienceSize.Add(branch.ID, branch.GetCount());
        }
    }

    public void AddCommonScience(GeneralUpgrade upgrade)
    {
        if (upgrade != null)
        {
            if (!CommonScienceUpgrades.ContainsKey(upgrade.ID))
            {
                CommonScienceUpgrades.Add(upgrade.ID, upgrade);
            }
        }
    }

    public void AddWarBranch(WarScienceBranch branch)
    {
        if (branch != null)
        {
            if (!WarScience.ContainsKey(branch.ID))
            {
                WarScience.Add(branch.ID, branch);
            }
        }
    }

    public WarScienceBranch GetWarBranch(int branchID) {
        if (WarScience.ContainsKey(branchID)) {
            return WarScience[branchID];
        }

        return null;
    }

    /// <summary>
    /// Indexes the cache directly, so an ID never passed to AddGeneralBranch throws instead of
    /// returning 0.
    /// </summary>
    public int GetScienceSize(int ScienceBranchID)
    {
        return GeneralScienceSize[ScienceBranchID];
    }

    /// <summary>
    /// Looks inside one science branch, whereas the single-argument overload below searches the
    /// flat common-upgrade table.
    /// </summary>
    public GeneralUpgrade GetGeneralUpgrade(int BranchID, int UpgradeID)
    {
        GeneralScienceBranch Branch = GeneralScience[BranchID];

        GeneralUpgrade Upgrade = Branch.GetUpgrade(UpgradeID);

        return Upgrade;
    }

    public GeneralUpgrade GetGeneralUpgrade(int UpgradeID)
    {
        if (CommonScienceUpgrades.ContainsKey(UpgradeID))
        {
            return CommonScienceUpgrades[UpgradeID];
        }

        return null;
    }

    public GeneralScienceBranch GetGeneralBranch(int ID)
    {
        if (GeneralScience.ContainsKey(ID))
        {
            return GeneralScience[ID];
        }

        return null;
    }

    /// <summary>
    /// ContainsValue searches the stored upgrade IDs rather than the keys, one entry at a time.
    /// </summary>
    public bool isCommonUpgradeIsLearned(int ID)
    {
        if (Player.PlayerCommonScienceUpgrades.ContainsValue(ID))
        {
            return true;
        }

        return false;
    }

    public bool IsWarUpgradeLearned(int ID)
    {
        if (Player.PlayerWarScienceUpgrades.ContainsValue(ID))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns 0 when the unlock building is missing or below the required level. Returns 2 when
    /// the upgrade is already learned. Otherwise it returns 1 when no prerequisite science is
    /// needed or that science is learned, and 3 when the prerequisite science is still unlearned.
    /// The unlock condition must exist, since info is used without a null check.
    /// </summary>
    public int GetCommonScienceUpgradeState(GeneralUpgrade upgrade)
    {
        int unlock_cond = upgrade.unlock_condition_ID;
        int upgrade_cond = upgrade.upgrade_condition_ID;


        int state = 0;

        ConditionInfo info = getConditionInfo(unlock_cond);

        CapitalBuilding building = CapitalController.Instance.GetBuilding(info.CapitalBuildingID);


        if (building != null)
        {

            if (building.Level >= info.CapitalBuildingLevel)
            {
                if (isCommonUpgradeIsLearned(upgrade.ID))
                {
                    state = 2;
                }
                else
                {

                    ConditionInfo cinfo = getConditionInfo(unlock_cond);

                    if (cinfo.ScienceCommonID > 0)
                    {
                        int sci_id = cinfo.ScienceCommonID;

                        if (Player.PlayerCommonScienceUpgrades.ContainsValue(sci_id))
                        {
                            state = 1;
                        }
                        else
                        {
                            state = 3;
                        }

                    }
                    else
                    {
                        state = 1;
                    }
                }
            }
            else
            {
                state = 0;
            }

        }

        return state;
    }

    public UnitStat GetScienceBonus(int bonus_id)
    {
        if (ScienceStatList.ContainsKey(bonus_id))
        {
            return ScienceStatList[bonus_id];
        }

        return null;
    }

    /// <summary>
    /// Takes the limit from the first entry, in list order, whose UserLevel is at or above the
    /// player's level, starting from 1 if none matches. It then adds effect 13 of general branch 1,
    /// truncated toward zero. For example, a limit of 5 plus a bonus of 2.7 gives 7.
    /// </summary>
    public int GetMaxQuestPoints()
    {

        int nPts = 1;

        foreach (QuestPointLimit Info in QuestPointLimits)
        {
            if (Player.Level <= Info.UserLevel)
            {
                nPts = Info.MaxQuestPoints;
                break;
            }
        }

        LogController.Log("normal points:" + nPts,LogController.LogType.Info);

        GeneralScienceBranch branch = Instance.GetGeneralBranch(1);
        float bonus_effect = branch.GetTotalUpgradeEffect(13);

        LogController.Log("bonus points:" + bonus_effect, LogController.LogType.Info);


        nPts += (int)bonus_effect;

        return nPts;
    }

    /// <summary>
    /// Splits the ratio into quarters. For example, 30 of 100 is 0.25 to below 0.5 and gives 2. A
    /// Max of 0 makes the ratio infinite or NaN, and either way falls through to 4.
    /// </summary>
    public int DefineReputation(float Current, float Max)
    {
        float precent = Current / Max;
        int con = 1;

        if (precent < 0.25f)
        {
            con = 1;
        }
        else if (precent < 0.50f)
        {
            con = 2;
        }
        else if (precent < 0.75f)
        {
            con = 3;
        }
        else
        {
            con = 4;
        }

        return con;
    }

    /// <summary>
    /// Reads the last city of the island the player is currently on; that island must exist in
    /// GlobalIslandList.
    /// </summary>
    public int GetLastIslandCity()
    {
        IslandInfo info = GetIsland(Player.IslandID);
        return info.LastCityID;
    }

    /// <summary>
    /// Place ranges are inclusive at both ends. A place outside every range receives the last
    /// reward in the list, so the list must not be empty.
    /// </summary>
    public ClanWarReward GetRewardForClanWar(int clan_place)
    {

        foreach (ClanWarReward Info in ClanWarRewardList)
        {
            if (clan_place >= Info.PlaceFrom && clan_place <= Info.PlaceTo)
            {
                return Info;
            }
        }

        ClanWarReward last_reward = ClanWarRewardList[ClanWarRewardList.Count - 1];

        return last_reward;

    }

    /// <summary>
    /// An ID above the number of entries returns the entry keyed by that count. For example, with
    /// five entries, an ID of 9 returns key 5. Any other unknown ID returns null.
    /// </summary>
    public FightControl GetFightControl(int id)
    {
        if (FightControls.ContainsKey(id))
        {
            return FightControls[id];
        }
        else
        {
            if (id > FightControls.Count)
            {
                return FightControls[FightControls.Count];
            }
        }
        return null;
    }

}

/// <summary>
/// Plain data record for one entry of the fight control table, looked up by id through
/// GetFightControl.
/// </summary>
public class FightControl
{
    public int id;
    public int count;
    public int conditionID;
}
