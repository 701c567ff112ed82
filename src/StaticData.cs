/*
 * Turns the game's balance data, taken either from a bundled Static resource asset or from JSON
 * text supplied by ServerLoaderController, into runtime info objects stored in the
 * BalanceController singleton and a few other stores. Awake loads the asset. ParseStatic then
 * picks the source, reports its static_version and runs a fixed sequence of Parse methods, each
 * copying one array of StaticClasses.Data into BalanceController collections, before raising
 * ServerController.OnStaticParsed. The parsed Data stays in curData so the public lookup methods
 * further down can read the in-app, storyline, rush, expedition, daily-bonus, chest and hospital
 * tables directly, mostly turning a 1-based ID into an array index. Those lookups therefore need
 * ParseStatic to have run first.
 */
using System.Collections.Generic;
using StaticClasses;
using UnityEngine;

/// <summary>
/// MonoBehaviour whose Awake loads the bundled balance asset and whose ParseStatic fills the
/// BalanceController stores; ParseStatic clears staticFile after reading it, so the asset can feed
/// one parse only.
/// </summary>
public class StaticData : MonoBehaviour {
    /// <summary>
    /// Set by Awake from the Resources asset named Static and set to null inside ParseStatic, so it
    /// only holds data between those two calls.
    /// </summary>
    [HideInInspector]
    public StaticObject staticFile;

    /// <summary>
    /// Whole parsed data set, kept after ParseStatic so the lookup methods below can index its
    /// arrays; null until ParseStatic has chosen a source.
    /// </summary>
    private Data curData;
    /// <summary>
    /// Cached BalanceController.Instance, assigned at the start of ParseStatic; every private
    /// parser writes through it and so depends on ParseStatic having run first.
    /// </summary>
    private BalanceController bc;
    /// <summary>
    /// Country codes whose position defines the clan country ID used by ParseCountries: index 0
    /// gives ID 1, so "RU" is 1 and "GB" is 2.
    /// </summary>
    private string[] LanguageCountries = new string[] {"RU", "GB", "DE", "FR", "ES", "KR", "CN", "JP", "IT", "UA", "PT", "PL", "NL", "IR" };

    /// <summary>
    /// Read-only view of curData; it stays null until ParseStatic has selected the asset or the
    /// JSON source.
    /// </summary>
    public Data CurStatic {
        get {
            return curData;
        }
    }
    /// <summary>
    /// Loads the asset once per component; ParseStatic reads it only when the loader reports
    /// resource-based static, and on the JSON path the loaded asset is dropped unused.
    /// </summary>
    private void Awake() {
        staticFile = (StaticObject)Resources.Load("Static");
    }

    /// <summary>
    /// Преобразует json или статические настройки в конкретные классы
    /// и помещает в нужный индекс нашей хранилки "BalanceController"
    /// </summary>
    public void ParseStatic (ServerLoaderController slc) {
        // Must be set before the first Parse call below, since every parser writes into bc.
        bc = BalanceController.Instance;
        // Chooses the source: the bundled asset's data when IsResorcesStatic is true, otherwise
        // the text from GetStaticText deserialized with JsonUtility into StaticClasses.Data. On
        // the asset path staticFile must still be set, so a repeated call on that path finds it
        // already null.
        curData = slc.IsResorcesStatic() ? staticFile.data : JsonUtility.FromJson<StaticClasses.Data>(slc.GetStaticText());
        // Drops the asset reference once its data is taken; curData keeps everything later lookups
        // need.
        staticFile = null;
        // The version is reported before any parsing, so it is sent even if a later parser throws.
        ServerController.Instance.UpdateStaticVersion(curData.static_version);

        // Parsers run in this fixed order, each copying one array of curData; the two ParseUnits
        // calls are overloads picked by array type, regular units first and then donate units.
        ParseLevels(curData.exp_level);
        ParseBuildings(curData.city_buildings);
        ParseBuildPrices(curData.city_building_prices);
        ParseConditions(curData.conditions);
        ParseRewards(curData.rewards);
        ParseTaxList(curData.city_tax);
        ParseIslandList(curData.islands);
        ParseCapitalBalance(curData.capital_building);
        ParseCapitalStats(curData.capital_building_stat);
        ParseCapitalPrices(curData.capital_building_instant);
        ParseQuestBalance(curData.quest_groups);
        ParseQuestLimits(curData.quest_points);
        ParseUnits(curData.units);
        ParseUnits(curData.donate_units);
        ParseUnitStats(curData.unit_stats);
        ParseSpeedUps(curData.unit_instant);
        ParseLeagueBalance(curData.league);
        ParseConstants(curData.constants);
        ParseCountries(curData.clan_country);
        ParseClanLevels(curData.clan_level);
        ParseTutorialsInStatic(curData.tutorial);
        ParseCommonScience(curData.science_common);
        ParseWarScience(curData.science_unit);
        ParseScienceBonuses(curData.science_bonus);
        ParseMagic(curData.magic);
        ParseMagicStats(curData.magic_stats);
        ParseClanBattleRewards(curData.clan_war_battle);
        ParseClanWarRewards(curData.clan_war);
        // These two take no argument and read curData directly, so they must run after curData is
        // assigned.
        ParseStoryline();
        ParseExpeditions();
        // Listeners are notified only after every parser has finished; an exception in any parser
        // above ends ParseStatic before this event fires.
        if (ServerController.OnStaticParsed != null) ServerController.OnStaticParsed();
    }
    //Уровни
    void ParseLevels(ExpLevel[] level_list) {
        // Each experience level row becomes a LevelInfo passed to AddLevel; no duplicate check
        // happens here, so AddLevel decides what a repeated ID does.
        for (int i = 0; i < level_list.Length; i++) {
            LevelInfo NewLevel = new LevelInfo();
            NewLevel.ID = level_list[i].id;
            NewLevel.Level = level_list[i].level;
            NewLevel.TotalExp = level_list[i].total_exp;
            // reward_gems feeds CrystalReward and reward_donate_currency feeds PremiumReward.
            NewLevel.GoldReward = level_list[i].reward_gold;
            NewLevel.CrystalReward = level_list[i].reward_gems;
            NewLevel.PremiumReward = level_list[i].reward_donate_currency;
            bc.AddLevel(NewLevel);
        }
    }
    //Постройки
    void ParseBuildings(CityBuilding[] build_list) {
        // Every building row is registered through AddBuilding, with BuildingCount starting at 1.
        for (int i = 0; i < build_list.Length; i++) {
            BuildingInfo NewBuilding = new BuildingInfo();
            NewBuilding.ID = build_list[i].id;
            NewBuilding._Name = build_list[i].name;
            NewBuilding._Description = build_list[i].description;
            NewBuilding.ConditionIdFrom = build_list[i].condition_city_type_id_from;
            NewBuilding.ConditionIdTo = build_list[i].condition_city_type_id_to;
            NewBuilding.RewardID = build_list[i].reward_id;
            NewBuilding.BuildingCount = 1;
            bc.AddBuilding(NewBuilding);
        }

    }
    /// <summary>
    /// Цены на строительство зданий
    /// </summary>
    void ParseBuildPrices(CityBuildingsPrice[] price_list) {
        // Price rows are grouped per building: the first row for a building ID creates its
        // PriceList and later rows are appended to it. Rows with building_id 3 and ids 10 and 11
        // end up as two prices in one PriceList(3).
        for (int i = 0; i < price_list.Length; i++) {
            BuildingPrice NewPrice = new BuildingPrice();

            int BuildingID = price_list[i].building_id;
            NewPrice.BuildingID = BuildingID;
            NewPrice.ID = price_list[i].id;
            NewPrice.ConditionID = price_list[i].condition_id;
            NewPrice.Count = price_list[i].count;

            if (!bc.BuildingPrices.ContainsKey(BuildingID)) {
                PriceList NewList = new PriceList(BuildingID);
                bc.BuildingPrices.Add(BuildingID, NewList);
            }

            if (bc.BuildingPrices.ContainsKey(BuildingID)) {
                PriceList CurList = bc.BuildingPrices[BuildingID];
                CurList.AddPrice(NewPrice);
            }
        }
    }
    /// <summary>
    /// Условия на строительство зданий
    /// </summary>
    void ParseConditions(Condition[] condition_list) {
        // Conditions are keyed by ID; when an ID repeats, the first row is kept and later ones are
        // skipped.
        for (int i = 0; i < condition_list.Length; i++) {
            ConditionInfo NewCondition = new ConditionInfo();
            NewCondition.ID = condition_list[i].id;
            NewCondition.Time = condition_list[i].time;
            NewCondition.Gold = condition_list[i].gold;
            // The row's gems field is stored as Provision.
            NewCondition.Provision = condition_list[i].gems;
            NewCondition.MagicDust = condition_list[i].magic_dust;
            NewCondition.QuestPoints = condition_list[i].quest_point;
            NewCondition.DonateCurrency = condition_list[i].donate_currency;
            NewCondition.UserLevel = condition_list[i].user_level;
            NewCondition.CapitalBuildingID = condition_list[i].capital_building_id;
            NewCondition.CapitalBuildingLevel = condition_list[i].capital_building_level;
            NewCondition.ScienceUnitID = condition_list[i].science_unit_id;
            NewCondition.ScienceCommonID = condition_list[i].science_common_id;
            NewCondition.MissionID = condition_list[i].mission_id;
            NewCondition.MissionPoints = condition_list[i].mission_points;
            if (!bc.ConditionList.ContainsKey(NewCondition.ID))
                bc.ConditionList.Add(NewCondition.ID, NewCondition);

        }

    }
    /// <summary>
    /// Награды для зданий
    /// </summary>
    void ParseRewards(Reward[] reward_list) {
        // Rewards are keyed by ID and the first row wins on a repeated ID; every gems field of the
        // row feeds the matching Crystals value.
        for (int i = 0; i < reward_list.Length; i++) {
            RewardInfo NewReward = new RewardInfo();
            NewReward.ID = reward_list[i].id;
            NewReward.Gold = reward_list[i].gold;
            NewReward.Crystals = reward_list[i].gems;
            NewReward.CrystalsMin = reward_list[i].gems_min;
            NewReward.CrystalsMax = reward_list[i].gems_max;
            NewReward.GoldMin = reward_list[i].gold_min;
            NewReward.GoldMax = reward_list[i].gold_max;
            NewReward.DonateCurrency = reward_list[i].donate_currency;
            NewReward.Exp = reward_list[i].exp;
            NewReward.MagicDust = reward_list[i].magic_point;
            NewReward.MissionPoint = reward_list[i].mission_point;
            NewReward.QuestPoints = reward_list[i].quest_point;
            NewReward.TaxBonusCrystal = reward_list[i].tax_gems_bonus;
            NewReward.TaxBonusGold = reward_list[i].tax_gold_bonus;
            NewReward.MissionPoint = reward_list[i].mission_point;
            NewReward.UnitsCount = reward_list[i].unit_count;
            NewReward.expeditionExp = reward_list[i].expedition_exp;

            if (!bc.RewardList.ContainsKey(NewReward.ID))
                bc.RewardList.Add(NewReward.ID, NewReward);
        }

    }
    /// <summary>
    /// Список налогов
    /// </summary>
    void ParseTaxList(CityTax[] node_list) {
        // Tax rows, each an hour range with a coefficient, keyed by ID with the first row kept on
        // a repeated ID.
        for (int i = 0; i < node_list.Length; i++) {
            TaxInfo NewTax = new TaxInfo();
            NewTax.ID = node_list[i].id;
            NewTax.Kooficient = node_list[i].koeff;
            NewTax.MinHour = node_list[i].hour_from;
            NewTax.MaxHour = node_list[i].hour_to;
            if (!bc.TaxList.ContainsKey(NewTax.ID))
                bc.TaxList.Add(NewTax.ID, NewTax);
        }
    }
    /// <summary>
    /// Список островов
    /// </summary>
    void ParseIslandList(Island[] node_list) {
        //Итерация для островов
        for (int i = 0; i < node_list.Length; i++) {
            // Each city is parsed and put into the global city list before its island is
            // registered, and the island stores only its cities' IDs; neither global list is
            // guarded with ContainsKey here.
            IslandInfo NewIsland = new IslandInfo();
            NewIsland.ID = node_list[i].id;
            NewIsland._Name = node_list[i].name;
            NewIsland._Desc = node_list[i].description;
            NewIsland.ConditionCityID = node_list[i].condition_city_id;
            //Итерация для городов
            City[] node_city = node_list[i].cities;
            for (int j = 0; j < node_city.Length; j++) {
                CityBalance NewCity = ParseCityBalance(node_city[j]);
                NewIsland.AddCityID(NewCity.ID);
                bc.GlobalCityList.Add(NewCity.ID, NewCity);
            }
            bc.GlobalIslandList.Add(NewIsland.ID, NewIsland);
        }
    }
    /// <summary>
    /// Maps one city row to CityBalance: setType gets the raw type value, the occupation fields
    /// become the capture condition and reward IDs, and the two def com points fields give the
    /// starting and maximum command points.
    /// </summary>
    public CityBalance ParseCityBalance(City CityNode) {
        CityBalance NewCity = new CityBalance();
        NewCity.ID = CityNode.id;
        NewCity.IslandID = CityNode.island_id;
        NewCity._Name = CityNode.name;
        NewCity._Desc = CityNode.description;
        NewCity.setType(CityNode.type);
        NewCity.ConditionCityID = CityNode.condition_city_id;
        NewCity.CaptureConditionID = CityNode.occupation_condition_id;
        NewCity.CaptureRewardID = CityNode.occupation_reward_id;
        NewCity.MaxCommandPoints = CityNode.def_finish_com_points;
        NewCity.DefStartCommandPoints = CityNode.def_start_com_points;
        return NewCity;
    }
    /// <summary>
    /// A capital building whose ID is already present is skipped entirely, levels and limits
    /// included, so the first row for an ID wins. Level and limit arrays may be null, which leaves
    /// that part of the building empty.
    /// </summary>
    void ParseCapitalBalance(CapitalBuilding[] CapitalNode) {
        for (int i = 0; i < CapitalNode.Length; i++) {
            int ID = CapitalNode[i].id;
            string Name = CapitalNode[i].name;
            string Description = CapitalNode[i].description;
            int type = CapitalNode[i].type;
            int isDefault = CapitalNode[i].is_default;
            if (!bc.CapitalBuildings.ContainsKey(ID)) {
                CapitalBuildingInfo NewBuilding = new CapitalBuildingInfo();
                NewBuilding.ID = ID;
                NewBuilding._Name = Name;
                NewBuilding._Description = Description;
                NewBuilding.IsDefault = isDefault;
                NewBuilding.Type = type;
                //Заполняем информацию по уровням
                StaticClasses.CapitalBuildingLevel[] Level_list = CapitalNode[i].levels;
                if (Level_list != null)
                    for (int j = 0; j < Level_list.Length; j++) {
                        CapitalBuildingLevel NewLevel = ParseCapitalLevel(Level_list[j]);
                        NewBuilding.AddLevelInfo(NewLevel);
                    }
                //Заполняем информацию о лимитах на строения
                HqLimit[] Limits_list = CapitalNode[i].hq_limit;
                if (Limits_list != null)
                    for (int j = 0; j < Limits_list.Length; j++) {
                        BuildingLimit NewLimit = ParseBuildingLimit(Limits_list[j]);
                        if (NewLimit != null)
                            NewBuilding.AddBuildingLimit(NewLimit);
                    }
                bc.CapitalBuildings.Add(NewBuilding.ID, NewBuilding);
            }
        }
    }
    /// <summary>
    /// Returns the global CapitalBuildingLevel type, built from the StaticClasses type of the same
    /// name. It writes indices 0 through 4 of BuildConditionID, so that array must already have at
    /// least five slots when the object is constructed; a null stats array adds no stats.
    /// </summary>
    CapitalBuildingLevel ParseCapitalLevel(StaticClasses.CapitalBuildingLevel node) {
        CapitalBuildingLevel newLevel = new CapitalBuildingLevel();
        newLevel.ID = node.id;
        newLevel.CapitalBuildingID = node.capital_building_id;
        newLevel.Level = node.capital_building_level;
        newLevel.BuildConditionID[0] = node.build_condition_1_id;
        newLevel.BuildConditionID[1] = node.build_condition_2_id;
        newLevel.BuildConditionID[2] = node.build_condition_3_id;
        newLevel.BuildConditionID[3] = node.build_condition_4_id;
        newLevel.BuildConditionID[4] = node.build_condition_5_id;
        CapitalBuildingLevelStat[] StatNode = node.stats;
        if (StatNode != null)
            for (int i = 0; i < StatNode.Length; i++) {
                CapitalBuildingStat newStat = ParseBuildingStat(StatNode[i]);
                newLevel.AddStat(newStat);
            }
        return newLevel;
    }
    /// <summary>
    /// Plain copy of one level stat row; AddStat on the level decides how it is stored.
    /// </summary>
    CapitalBuildingStat ParseBuildingStat(CapitalBuildingLevelStat node) {
        CapitalBuildingStat newStat = new CapitalBuildingStat();
        newStat.ID = node.id;
        newStat.CapitalBuildingLevelID = node.capital_building_level_id;
        newStat.CapitalBuildingStatID = node.capital_building_stat_id;
        newStat.Value = node.value;
        return newStat;
    }
    /// <summary>
    /// hq_level is stored as TownhallLevel and buildings_amount as BuildingAmount.
    /// </summary>
    BuildingLimit ParseBuildingLimit(HqLimit node) {
        BuildingLimit newLimit = new BuildingLimit();
        newLimit.ID = node.id;
        newLimit.TownhallLevel = node.hq_level;
        newLimit.CapitalBuildingID = node.capital_building_id;
        newLimit.BuildingAmount = node.buildings_amount;
        return newLimit;
    }
    /// <summary>
    /// Capital building stat descriptions reuse the UnitStat row shape; the first row per ID is
    /// kept.
    /// </summary>
    void ParseCapitalStats(StaticClasses.UnitStat[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            CapitalBuildingStatInfo NewStat = new CapitalBuildingStatInfo();
            NewStat.ID = NodeList[i].id;
            NewStat._Name = NodeList[i].name;
            NewStat._Description = NodeList[i].description;
            if (!bc.CapitalStats.ContainsKey(NewStat.ID))
                bc.CapitalStats.Add(NewStat.ID, NewStat);
        }
    }
    /// <summary>
    /// Instant completion prices, each a time range with a donate currency price, appended in
    /// source order without a duplicate check.
    /// </summary>
    void ParseCapitalPrices(UnitInstant[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            CapitalBuildingPrice NewPrice = new CapitalBuildingPrice();
            NewPrice.ID = NodeList[i].id;
            NewPrice.TimeFrom = NodeList[i].time_from;
            NewPrice.TimeTo = NodeList[i].time_to;
            NewPrice.Price = NodeList[i].donate_currency;
            bc.CapitalPrices.Add(NewPrice);
        }
    }
    /// <summary>
    /// Each quest is registered twice, inside its group and in the global QuestList keyed by quest
    /// ID; the group itself goes into QuestGroupList after all its quests.
    /// </summary>
    void ParseQuestBalance(StaticClasses.QuestGroup[] node) {
        for (int i = 0; i < node.Length; i++) {
            QuestGroup NewGroup = new QuestGroup();
            NewGroup.ID = node[i].id;
            NewGroup._Name = node[i].name;
            NewGroup._Description = node[i].description;
            NewGroup.ConditionalGroupID = node[i].condition_quest_group_id;
            NewGroup.ReputationMax = node[i].reputation_max;
            NewGroup.GenQuestMin = node[i].gen_quests_min;
            NewGroup.GenQuestMax = node[i].gen_quests_max;

            StaticClasses.Quest[] NodeQuest = node[i].quests;
            for (int j = 0; j < NodeQuest.Length; j++) {
                Quest NewQuest = ParseQuest(NodeQuest[j]);
                // LocalID is the 1-based position inside the group's quests array and is
                // independent of the global ID: the third quest of any group gets 3.
                NewQuest.LocalID = j + 1;
                NewGroup.AddQuest(NewQuest);
                bc.QuestList.Add(NewQuest.ID, NewQuest);
            }
            bc.QuestGroupList.Add(NewGroup.ID, NewGroup);
        }
    }
    Quest ParseQuest(StaticClasses.Quest node) {
        Quest NewQuest = new Quest();
        NewQuest.ID = node.id;
        NewQuest.QuestGroupID = node.quest_group_id;
        NewQuest._Name = node.name;
        NewQuest._Description = node.description;
        NewQuest.ConditionID = node.condition_id;
        NewQuest.RewardID = node.reward_id;
        NewQuest.ReputationBonus = node.reputation_bonus;
        NewQuest.Avaliable = false; //Для обычных заданий задаём неактивность
        return NewQuest;
    }
    /// <summary>
    /// Quest point limits per user level, appended in source order.
    /// </summary>
    void ParseQuestLimits(StaticClasses.QuestPointLimit[] nodeList) {
        for (int i = 0; i < nodeList.Length; i++) {
            QuestPointLimit limit = new QuestPointLimit();
            limit.ID = nodeList[i].id;
            limit.UserLevel = nodeList[i].user_level;
            limit.MaxQuestPoints = nodeList[i].quest_points_limit;
            bc.QuestPointLimits.Add(limit);
        }
    }
    /// <summary>
    /// Regular units: base stats come from a positional array, per-level values from the levels
    /// array, and the result is stored in UnitsList under the row ID.
    /// </summary>
    void ParseUnits(StaticUnit[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            UnitInfo newUnit = new UnitInfo();
            newUnit.ID = NodeList[i].id;
            newUnit.unitType = NodeList[i].unit_type_id;
            newUnit._Name = NodeList[i].name;
            newUnit.unlock_condition_id = NodeList[i].unlock_condition_id;
            newUnit.squad_units_count = NodeList[i].squad_units_count;
            newUnit.command_points = NodeList[i].command_points;
            newUnit.def_command_points = NodeList[i].def_command_points;
            StatUnit[] BaseStats = NodeList[i].stats;

            // The stats array is read by position, so it needs at least twelve entries in exactly
            // this order: health, melee damage, melee armor, range armor, range damage, attack
            // range, range attack chance, ammunition, recharge time, shoot delay, moving speed,
            // reaction range. Fewer entries throw IndexOutOfRangeException, and a different order
            // silently swaps values.
            newUnit.health = BaseStats[0].value;
            newUnit.damage_melee = BaseStats[1].value;
            newUnit.armor_melee = BaseStats[2].value;
            newUnit.armor_range = BaseStats[3].value;
            newUnit.damage_range = BaseStats[4].value;
            newUnit.attack_range = BaseStats[5].value;
            newUnit.range_attack_chance = BaseStats[6].value;
            newUnit.ammunition = BaseStats[7].value;
            newUnit.recharge_time = BaseStats[8].value;
            newUnit.shoot_delay = BaseStats[9].value;
            newUnit.moving_speed = BaseStats[10].value;
            newUnit.reaction_range = BaseStats[11].value;

            StaticClasses.UnitLevel[] Levels = NodeList[i].levels;
            // Levels are appended in array order; nothing here sorts them by Level.
            for (int j = 0; j < Levels.Length; j++) {
                UnitInfo.UnitLevelInfo Level = new UnitInfo.UnitLevelInfo();
                Level.UnitID = Levels[j].unit_id;
                Level.Level = Levels[j].level;
                Level.health = Levels[j].health;
                Level.damage_melee = Levels[j].damage_melee;
                Level.armor_melee = Levels[j].armor_melee;
                Level.damage_range = Levels[j].damage_range;
                Level.armor_range = Levels[j].armor_range;
                Level.create_condition_id = Levels[j].create_condition_id;
                Level.upgrade_condition_id = Levels[j].upgrade_condition_id;
                Level.expeditionValue = Levels[j].expedition_value;
                newUnit.levelsList.Add(Level);
            }
            bc.UnitsList.Add(NodeList[i].id, newUnit);
        }
    }

    /// <summary>
    /// Donate units share the same positional twelve-stat layout but have no levels; their create
    /// condition sits on the unit itself, and they go to DonateUnits instead of UnitsList.
    /// </summary>
    void ParseUnits(StaticUnitDonate[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            UnitInfo newUnit = new UnitInfo();
            newUnit.ID = NodeList[i].id;
            newUnit.unitType = NodeList[i].unit_type_id;
            newUnit._Name = NodeList[i].name;
            StatUnit[] BaseStats = NodeList[i].stats;

            newUnit.health = BaseStats[0].value;
            newUnit.damage_melee = BaseStats[1].value;
            newUnit.armor_melee = BaseStats[2].value;
            newUnit.armor_range = BaseStats[3].value;
            newUnit.damage_range = BaseStats[4].value;
            newUnit.attack_range = BaseStats[5].value;
            newUnit.range_attack_chance = BaseStats[6].value;
            newUnit.ammunition = BaseStats[7].value;
            newUnit.recharge_time = BaseStats[8].value;
            newUnit.shoot_delay = BaseStats[9].value;
            newUnit.moving_speed = BaseStats[10].value;
            newUnit.reaction_range = BaseStats[11].value;
            newUnit.create_condition_id = NodeList[i].create_condition_id;
            bc.DonateUnits.Add(NodeList[i].id, newUnit);
        }
    }

    /// <summary>
    /// Unit stat names and descriptions keyed by ID, with the first row kept on a repeat.
    /// </summary>
    void ParseUnitStats(StaticClasses.UnitStat[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            UnitStat NewStat = new UnitStat();
            NewStat.ID = NodeList[i].id;
            NewStat.Name = NodeList[i].name;
            NewStat.Description = NodeList[i].description;
            if (!bc.StatList.ContainsKey(NewStat.ID))
                bc.StatList.Add(NewStat.ID, NewStat);
        }
    }

    /// <summary>
    /// Same row shape and first-row-wins rule as ParseUnitStats, but the results fill
    /// ScienceStatList.
    /// </summary>
    void ParseScienceBonuses(StaticClasses.UnitStat[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            UnitStat NewStat = new UnitStat();
            NewStat.ID = NodeList[i].id;
            NewStat.Name = NodeList[i].name;
            NewStat.Description = NodeList[i].description;
            if (!bc.ScienceStatList.ContainsKey(NewStat.ID))
                bc.ScienceStatList.Add(NewStat.ID, NewStat);
        }

    }
    /// <summary>
    /// Speed-up tiers map a time range to a donate currency price and are appended in source order.
    /// </summary>
    void ParseSpeedUps(UnitInstant[] NodeList) {
        for (int i = 0; i < NodeList.Length; i++) {
            SpeedUpInfo NewSpeed = new SpeedUpInfo();
            NewSpeed.TimeFrom = NodeList[i].time_from;
            NewSpeed.TimeTo = NodeList[i].time_to;
            NewSpeed.DonateCurrencyPrice = NodeList[i].donate_currency;
            bc.SpeedUpList.Add(NewSpeed);
        }

    }
    /// <summary>
    /// For each league rating range this copies the tournament rewards for places 1, 2, 3 and other
    /// places, plus the per-fight win and loss rewards; each gems field becomes a Provision value.
    /// The first row per ID is kept.
    /// </summary>
    void ParseLeagueBalance(League[] node) {
        for (int i = 0; i < node.Length; i++) {
            LeagueInfo NewLeague = new LeagueInfo();
            NewLeague.ID = node[i].id;
            NewLeague.MinRating = node[i].min_rating;
            NewLeague.MaxRating = node[i].max_rating;
            NewLeague._Name = node[i].name;
            NewLeague._Description = node[i].description;
            NewLeague.Place1Donate = node[i].tourn_win_1_donate_currency;
            NewLeague.Place1Provision = node[i].tourn_win_1_gems;
            NewLeague.Place2Donate = node[i].tourn_win_2_donate_currency;
            NewLeague.Place2Provision = node[i].tourn_win_2_gems;
            NewLeague.Place3Donate = node[i].tourn_win_3_donate_currency;
            NewLeague.Place3Provision = node[i].tourn_win_3_gems;
            NewLeague.PlaceOtherDonate = node[i].tourn_win_other_donate_currency;
            NewLeague.PlaceOtherProvision = node[i].tourn_win_other_gems;
            NewLeague.FightWinDonate = node[i].tourn_fight_win_donate_currency;
            NewLeague.FightWinProvision = node[i].tourn_fight_win_gems;
            NewLeague.FightLooseDonate = node[i].tourn_fight_lose_donate_currency;
            NewLeague.FightLooseProvision = node[i].tourn_fight_lose_gems;
            if (!bc.LeagueList.ContainsKey(NewLeague.ID))
                bc.LeagueList.Add(NewLeague.ID, NewLeague);
        }
    }
    void ParseConstants(Constants[] constantList) {
        // Constants are keyed by name and the first value for a name wins.
        for (int i = 0; i < constantList.Length; i++) {
            string constantName = constantList[i].name;
            float constantValue = constantList[i].value;
            if (!bc.ConstantList.ContainsKey(constantName)) {
                bc.ConstantList.Add(constantName, constantValue);
            }
        }
        // Known constants are then copied into static BalanceController fields. The int cast
        // truncates, so 2.9 becomes 2, and a name absent from the data yields 0 through
        // GetConstant.
        BalanceController.LeaguePhase1Time = (int)GetConstant("TOURNAMENT_FIRST_PHASE_COOLDOWN");
        BalanceController.LeaguePhase2Time = (int)GetConstant("TOURNAMENT_SECOND_PHASE_COOLDOWN");
        BalanceController.LeagueMinMembers = (int)GetConstant("TOURNAMENT_MIN_MEMBERS_Length");
        BalanceController.LeagueMaxMembers = (int)GetConstant("TOURNAMENT_MAX_MEMBERS_Length");
        BalanceController.LeagueFightWinExp = (int)GetConstant("TOURNAMENT_FIGHT_WIN_EXP_REWARD");
        BalanceController.LeaguePlace1Exp = (int)GetConstant("TOURNAMENT_PLACE_1_EXP_REWARD");
        BalanceController.LeaguePlace2_3Exp = (int)GetConstant("TOURNAMENT_PLACE_2_3_EXP_REWARD");
        BalanceController.ClanCreatePrice = (int)GetConstant("CLAN_CREATE_GOLD_PRICE");
        BalanceController.ClanInTopCount = (int)GetConstant("CLANS_IN_TOP_COUNT");
        BalanceController.ClanLeaveTimeout = (int)GetConstant("CLAN_LEAVE_COOLDOWN");
        BalanceController.QuestPointGenPeriod = (int)GetConstant("QUEST_POINTS_GENERATION_PERIOD");
        BalanceController.CLAN_WAR_GROUP_CLANS_COUNT = (int)GetConstant("CLAN_WAR_GROUP_CLANS_COUNT");
        BalanceController.DEFAULT_CLAN_WAR_CLAN_RATING = (int)GetConstant("DEFAULT_CLAN_WAR_CLAN_RATING");
        BalanceController.CLAN_WAR_PHASE_SEARCH = (int)GetConstant("CLAN_WAR_PHASE_SEARCH");
        BalanceController.CLAN_WAR_PHASE_FIGHT = (int)GetConstant("CLAN_WAR_PHASE_FIGHT");
        BalanceController.CLAN_WAR_OPPONENTS_RANGE = (int) GetConstant("CLAN_WAR_OPPONENTS_RANGE");
        BalanceController.TAX_MIN_TIME_PAST = (int) GetConstant("TAX_MIN_TIME_PAST");
        BalanceController.RUSH_RESEARCH_COST = (int) GetConstant("RUSH_SEARCH_COOLDOWN_RESET_DONATE_CURRENCY_PRICE");
    }
    /// <summary>
    /// TryGetValue leaves ret at 0 when the name is missing, so callers cannot tell a missing
    /// constant from one set to 0.
    /// </summary>
    private float GetConstant(string n) {
        float ret = 0;
        bc.ConstantList.TryGetValue(n, out ret);
        return ret;
    }

    void ParseCountries(ClanCountries[] countryList) {
        // Country IDs come from positions in LanguageCountries, with index 0 giving ID 1, so
        // reordering that array changes every ID; each call adds one entry per code to
        // CountryDictionary.
        for (int i = 0; i < LanguageCountries.Length; i++) {
            int newID = i + 1;
            string newName = LanguageCountries[i];
            Storage.Instance.CountryDictionary.Add(newID, newName);
        }
        LogController.Log(string.Empty, LogController.LogType.Info);
    }

    void ParseClanLevels(ClanLevel[] node) {
        // Each clan level is parsed inside its own try block, so an exception for one entry is
        // logged and the loop goes on with the next; the row id serves as both the level number
        // and the key.
        for (int i = 0, N = node.Length; i < N; i++) {
            try {
                ClanLevelInfo newLevel = new ClanLevelInfo();
                int levNum = node[i].id;
                int exp_limit = node[i].exp_limit;
                int members_count = node[i].members_count;
                int coleader_count = node[i].coleader_count;
                float reward_training_points = node[i].reward_training_points;
                float reward_quest_points_limit = node[i].reward_quest_points_limit;
                float reward_income_bonus_leader = node[i].reward_income_bonus_leader;
                float reward_income_bonus_coleader = node[i].reward_income_bonus_coleader;
                float reward_income_bonus_member = node[i].reward_income_bonus_member;

                newLevel.level = levNum;
                newLevel.exp_limit = exp_limit;
                newLevel.max_members = members_count;
                newLevel.coleader_count = coleader_count;
                newLevel.bonus_training_points = reward_training_points;
                newLevel.quest_point_limit = reward_quest_points_limit;
                newLevel.tax_bonus_leader = reward_income_bonus_leader;
                newLevel.tax_bonus_coleader = reward_income_bonus_coleader;
                newLevel.tax_bonus_member = reward_income_bonus_member;

                bc.ClanLevels.Add(newLevel.level, newLevel);
            } catch (System.Exception e) {
                LogController.Log(e, LogController.LogType.Exception);
            }
        }
    }

    /// <summary>
    /// Tutorials are split by ID: IDs of 1009 and above become additional tutorials in
    /// BalanceController.advTutorial, and lower IDs go to OnlineBuffer.AllTutorials.
    /// </summary>
    void ParseTutorialsInStatic(StaticClasses.Tutorial[] Root) {
        for (int i = 0; i < Root.Length; i++) {

            Tutorial newTutor = new Tutorial();
            newTutor.ID = Root[i].id;
            newTutor.ConditionStepID = Root[i].condition_step_id;
            // Name and description are text keys built from the ID, not taken from the row: ID 12
            // gives "Tutorial.Event.Name.12" and "Tutorial.Event.Desc.12".
            newTutor.NameTutorial = "Tutorial.Event.Name." + newTutor.ID;
            newTutor.Description = "Tutorial.Event.Desc." + newTutor.ID;
            newTutor.RewardExp = Root[i].reward_exp;
            newTutor.RewardGems = Root[i].reward_gems;
            newTutor.RewardGold = Root[i].reward_gold;
            newTutor.RewardDonateCorrency = Root[i].reward_donate_currency;
            newTutor.isWaitForReward = false;
            newTutor.isAdditionalTutorial = false;
            newTutor.isAdditionalTutorial = newTutor.ID >= 1009;
            if (newTutor.isAdditionalTutorial) {
                newTutor.rewardId = Root[i].reward_id;
                // The reward type is the first non-zero amount in the order gold, donate currency,
                // gems, giving 0, 1 or 2, and 3 when all three are zero. A row with gold 0, donate
                // 50 and gems 20 gets 1.
                newTutor.rewardType = (AdditionalTutor.RewardType)(newTutor.RewardGold != 0 ? 0 : newTutor.RewardDonateCorrency != 0 ? 1 : newTutor.RewardGems != 0 ? 2 : 3);
                BalanceController.Instance.advTutorial.Add(newTutor);
            } else {
                // Unlike most parsers here, a repeated ID replaces the stored tutorial, so the
                // last row wins.
                if (!OnlineBuffer.Instance.AllTutorials.ContainsKey(newTutor.ID))
                    OnlineBuffer.Instance.AllTutorials.Add(newTutor.ID, newTutor);
                else
                    OnlineBuffer.Instance.AllTutorials[newTutor.ID] = newTutor;
            }
        }
    }
#region Science Balance
    /// <summary>
    /// Each common science branch becomes a GeneralScienceBranch. Every upgrade goes both into its
    /// branch and, through AddCommonScience, into BalanceController's own collection, and the
    /// branch is registered only after all its upgrades are in place.
    /// </summary>
    void ParseCommonScience(ScienceCommon[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            //Создаём новую ветку для всех остальных наук
            int branchID = Root[i].id;
            string branchName = Root[i].name;
            string branchDesc = Root[i].description;
            // The fourth constructor argument is 0 for every branch built here.
            GeneralScienceBranch branch = new GeneralScienceBranch(branchID, branchName, branchDesc, 0);
            //Обойдём все Upgrade внутри ветки
            ScienceCommonUpgrade[] upgradeList = Root[i].upgrades;
            for (int j = 0; j < upgradeList.Length; j++) {
                ScienceCommonUpgrade curUpgrade = upgradeList[j];
                int id = upgradeList[j].id;
                int branch_id = upgradeList[j].science_common_id;
                int unlock_id = upgradeList[j].unlock_condition_id;
                int upgrade_id = upgradeList[j].upgrade_condition_id;
                ScienceCommonUpgradeBonus[] bonusList = upgradeList[j].bonus;
                GeneralUpgrade commonUpgrade = new GeneralUpgrade(id, branch_id, unlock_id, upgrade_id);
                //Итерация для бонусов для каждого Upgrade
                for (int k = 0; k < bonusList.Length; k++) {
                    // Each bonus keeps its own row id, its bonus_id and the id of the upgrade it
                    // belongs to, passed to the constructor in that order together with the value.
                    int dynamic = bonusList[k].id;
                    int staticID = bonusList[k].bonus_id;
                    int parentID = bonusList[k].science_common_upgrade_id;
                    float value = bonusList[k].value;
                    GeneralUpgradeBonus bonus = new GeneralUpgradeBonus(dynamic, staticID, parentID, value);
                    commonUpgrade.BonusList.Add(bonus);
                }
                branch.AddUpgrade(commonUpgrade);
                bc.AddCommonScience(commonUpgrade);
            }
            //Окончательное формирование дерева
            bc.AddGeneralBranch(branch);
        }
    }
    /// <summary>
    /// War science branches are tied to a unit type, and their upgrades and bonuses are nested
    /// inside the branch. The branch reaches AddWarBranch only once complete, and unlike common
    /// science its upgrades are not registered separately.
    /// </summary>
    void ParseWarScience(ScienceWar[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            WarScienceBranch newBranch = new WarScienceBranch();
            newBranch.ID = Root[i].id;
            newBranch.UnitTypeID = Root[i].unit_type_id;
            newBranch.Name = Root[i].name;
            newBranch.Description = Root[i].description;
            ScienceWarUpgrade[] upgradeNode = Root[i].upgrades;
            for (int j = 0; j < upgradeNode.Length; j++) {
                ScienceWarUpgrade singleUpgrade = upgradeNode[j];
                WarUpgrade upgrade = new WarUpgrade();
                upgrade.UpgradeID = singleUpgrade.id;
                upgrade.UnlockConditionID = singleUpgrade.unlock_condition_id;
                upgrade.UpgradeConditionID = singleUpgrade.upgrade_condition_id;
                ScienceWarUpgradeBonus[] bonusNode = upgradeNode[j].bonus;
                foreach (ScienceWarUpgradeBonus singleBonus in bonusNode) {
                    WarUpgradeBonus bonus = new WarUpgradeBonus();
                    bonus.DynamicID = singleBonus.id;
                    bonus.StaticID = singleBonus.bonus_id;
                    bonus.Value = singleBonus.value;
                    upgrade.BonusList.Add(bonus);
                }
                newBranch.AddUpgrade(upgrade);
            }
            bc.AddWarBranch(newBranch);
        }
    }
    /// <summary>
    /// Each magic takes its text from description_1, keeps its upgrades keyed by level_id, and is
    /// registered through AddMagic once all upgrades and their bonus rows are attached.
    /// </summary>
    void ParseMagic(StaticClasses.Magic[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            int id = Root[i].id;
            string name = Root[i].name;
            string description = Root[i].description_1;
            StaticClasses.MagicUpgrade[] upgrades = Root[i].upgrades;
            global::Magic newMagic = new global::Magic();
            newMagic.ID = id;
            newMagic.Name = name;
            newMagic.Description = description;
            for (int j = 0; j < upgrades.Length; j++) {
                StaticClasses.MagicUpgrade curUpgrade = upgrades[j];
                MagicUpgrade upgrade = new MagicUpgrade();
                upgrade.id = curUpgrade.id;
                upgrade.level_id = curUpgrade.level_id;
                upgrade.activation_cost = curUpgrade.activation_cost;
                upgrade.area_radius = curUpgrade.area_radius;
                upgrade.duration = curUpgrade.duration;
                upgrade.magic_id = curUpgrade.magic_id;
                upgrade.triggering_count = curUpgrade.triggering_count;
                upgrade.upgrade_condition_id = curUpgrade.upgrade_condition_id;
                foreach (StaticClasses.MagicUpgradeBonus singleBonus in curUpgrade.bonus) {
                    int magicLevelBonusStatID = singleBonus.id;
                    int level_id = singleBonus.magic_level_id;
                    int stat_id = singleBonus.stat_id;
                    int stat_value = singleBonus.stat_value;
                    MagicUpgradeBonus bonus = new MagicUpgradeBonus();
                    bonus.id = magicLevelBonusStatID;
                    bonus.magic_level_id = level_id;
                    bonus.stat_id = stat_id;
                    bonus.stat_value = stat_value;
                    upgrade.bonus.Add(bonus);
                }
                newMagic.upgrades.Add(upgrade.level_id, upgrade);
            }
            BalanceController.Instance.AddMagic(newMagic);
        }
    }
    void ParseMagicStats(StaticClasses.MagicStat[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            StaticClasses.MagicStat single = Root[i];
            MagicStat magicStat = new MagicStat();
            magicStat.id = single.id;
            magicStat.name = single.name;
        }
    }
#endregion
#region War Balance
    /// <summary>
    /// War rewards per place range, from place_from to place_to, for win and loss, appended in
    /// source order without a duplicate check.
    /// </summary>
    public void ParseClanWarRewards(StaticClasses.ClanWarReward[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            StaticClasses.ClanWarReward single = Root[i];
            ClanWarReward warReward = new ClanWarReward();
            warReward.ID = single.id;
            warReward.PlaceFrom = single.place_from;
            warReward.PlaceTo = single.place_to;
            warReward.LoseClanRating = single.lose_clan_rating;
            warReward.LoseRewardID = single.lose_reward_id;
            warReward.WinClanRating = single.win_clan_rating;
            warReward.WinRewardID = single.win_reward_id;
            BalanceController.Instance.ClanWarRewardList.Add(warReward);
        }
    }
    /// <summary>
    /// Battle rewards keyed by place difference, with personal clan rating changes for win and
    /// loss, appended in source order.
    /// </summary>
    public void ParseClanBattleRewards(StaticClasses.ClanWarBattle[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            StaticClasses.ClanWarBattle single = Root[i];
            ClanWarBattleReward battle = new ClanWarBattleReward();
            battle.DiffPlace = single.diff_place;
            battle.ID = single.id;
            battle.WinRatingBonus = single.win_personal_clan_rating;
            battle.WinRewardID = single.win_reward_id;
            battle.LoseRewardID = single.lose_reward_id;
            battle.LosseRatingBonus = single.lose_personal_clan_rating;
            BalanceController.Instance.ClanBattleRewardList.Add(battle);
        }
    }
#endregion
    /// <summary>
    /// Fight controls keyed by id, with the first row kept on a repeated id.
    /// </summary>
    public void ParseFightControl(StaticClasses.FightControl[] Root) {
        for (int i = 0; i < Root.Length; i++) {
            StaticClasses.FightControl single = Root[i];
            FightControl control = new FightControl();
            control.id = single.id;
            control.count = single.count;
            control.conditionID = single.condition_id;
            if (!BalanceController.Instance.FightControls.ContainsKey(control.id))
                BalanceController.Instance.FightControls.Add(control.id, control);
        }
    }

    /// <summary>
    /// Linear search for the first package whose package_id equals packageID, meaning CompareTo
    /// returns 0; when none matches, the freshly constructed InappPackage is returned instead of
    /// null.
    /// </summary>
    public InappPackage InappByID(string packageID) {
        InappPackage rez = new InappPackage();
        for (int i = 0; i < curData.inapp_package.Length; i++) {
            if (packageID.CompareTo(curData.inapp_package[i].package_id) == 0) {
                rez = curData.inapp_package[i];
                break;
            }
        }
        return rez;
    }
    /// <summary>
    /// IDs are 1-based: ID 1 returns element 0, while ID 0 or one past the array length throws
    /// IndexOutOfRangeException.
    /// </summary>
    public InappStock StockByID(int packageID) {
        return curData.inapp_stock[packageID - 1];
    }
    /// <summary>
    /// Indexes storyline directly by id without subtracting 1, so id 0 is the first entry.
    /// </summary>
    public StaticClasses.StoryLine StorylineByID(int id) {
        return curData.storyline[id];
    }
    /// <summary>
    /// True only once curID passes the array length: with 10 entries, 10 is not ended and 11 is.
    /// </summary>
    public bool IsStoryEnded(int curID) {
        return curID > curData.storyline.Length;
    }
    public int StoryCount() {
        return curData.storyline.Length;
    }
    /// <summary>
    /// Builds two maps. The first links every result id to the storyline it opens. The second links
    /// a city to the entry's id minus 1, each time city_id differs from the previous entry. With
    /// ids 1 and 2 in city 5 and id 3 in city 6, city 5 maps to 0 and city 6 to 2. cityID starts at
    /// -1, so the first entry always counts as a change.
    /// </summary>
    void ParseStoryline() {
        int cityID = -1;
        for (int i = 0; i < curData.storyline.Length; i++) {
            for (int j = 0; j < curData.storyline[i].results.Length; j++) {
                bc.StorilyneIDS.Add(curData.storyline[i].results[j].id, curData.storyline[i].results[j].opening_storyline_id);
            }
            if (curData.storyline[i].city_id != cityID) {
                cityID = curData.storyline[i].city_id;
                bc.storylineIslandsCheckpoints.Add(curData.storyline[i].city_id, curData.storyline[i].id - 1);
            }
        }
    }
    /// <summary>
    /// Returns null for level 0 or an empty rush table, and otherwise uses the 1-based level as an
    /// index, so level 3 reads element 2; a level above the table length throws.
    /// </summary>
    public StaticClasses.Rush GetRush(int playerLevel) {
        if (playerLevel == 0 || curData.rush.Length == 0) return null;
        return curData.rush[playerLevel - 1];
    }
    /// <summary>
    /// IDs containing "sale" are looked up by name in inapp_stock, and any other ID by package_id
    /// in inapp_package; the first match's price is returned, or 0 when nothing matches.
    /// </summary>
    public int GetInappPrice(string id) {
        if(id.Contains("sale")) {
            for(int i = 0; i < curData.inapp_stock.Length; i++) {
                if(curData.inapp_stock[i].name == id) {
                    return curData.inapp_stock[i].price;
                }
            }
        }
        else {
            for(int i = 0; i < curData.inapp_package.Length; i++) {
                if(curData.inapp_package[i].package_id == id) {
                    return curData.inapp_package[i].price;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// 1-based builder ID turned into an array index; ID 1 reads element 0.
    /// </summary>
    public StaticClasses.CapitalBuilder GetCapitalBuilder(int id) {
        return curData.inapp_builder[id - 1];
    }
    /// <summary>
    /// The id of the first builder whose working_time is 0, or 0 when no builder has that.
    /// </summary>
    public int UnlimitedBuilderId {
        get {
            for (int i = 0; i < curData.inapp_builder.Length; i++) {
                if (curData.inapp_builder[i].working_time == 0) {
                    return curData.inapp_builder[i].id;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// Sets bonusType and curBonusAmount on each commander, calling in a fixed order. Every
    /// non-zero bonus overwrites the previous one, so the last non-zero bonus in this order wins:
    /// gold_bonus 5 with cavalery_bonus 2 ends as CAVALERY with 2. A commander whose bonuses are
    /// all zero keeps both fields as they were.
    /// </summary>
    public void ParseExpeditions() {
        for (int i = 0; i < curData.expedition_commander.Length; i++) {
            ExpeditionCommander commander = curData.expedition_commander[i];
            ParseExpediotionBonus(commander, commander.gold_bonus, ExpeditionCommanderBonus.GOLD);
            ParseExpediotionBonus(commander, commander.gems_bonus, ExpeditionCommanderBonus.FOOD);
            ParseExpediotionBonus(commander, commander.donate_currency_bonus, ExpeditionCommanderBonus.CRYSTALS);
            ParseExpediotionBonus(commander, commander.magic_point_bonus, ExpeditionCommanderBonus.ORDERS);
            ParseExpediotionBonus(commander, commander.exp_bonus, ExpeditionCommanderBonus.EXP);
            ParseExpediotionBonus(commander, commander.expedition_exp_bonus, ExpeditionCommanderBonus.EXPEDIOTION_EXP);
            ParseExpediotionBonus(commander, commander.come_back_bonus, ExpeditionCommanderBonus.COME_BACK);
            ParseExpediotionBonus(commander, commander.expedition_value_bonus, ExpeditionCommanderBonus.EXPED_VALUE);
            ParseExpediotionBonus(commander, commander.infantry_bonus, ExpeditionCommanderBonus.INFANTRY);
            ParseExpediotionBonus(commander, commander.shooter_bonus, ExpeditionCommanderBonus.SHOOTER);
            ParseExpediotionBonus(commander, commander.cavalery_bonus, ExpeditionCommanderBonus.CAVALERY);
        }
    }
    /// <summary>
    /// A bonus of exactly 0 counts as absent and changes nothing.
    /// </summary>
    void ParseExpediotionBonus(ExpeditionCommander commander, float bonus, ExpeditionCommanderBonus type) {
        if (bonus != 0) {
            commander.bonusType = type;
            commander.curBonusAmount = bonus;
        }
    }

    /// <summary>
    /// Player.expeditionLevel is 1-based, so level 1 reads element 0 and level 0 throws.
    /// </summary>
    public ExpeditionLevel CurExpeditoinLevel() {
        return curData.expedition_level[Player.expeditionLevel - 1];
    }
    /// <summary>
    /// Collects every event whose event_number matches, in source order; the result is an empty
    /// array when none do.
    /// </summary>
    public ExpeditionEvent[] ExpeditoinEventsOfID(int eventID) {
        List<ExpeditionEvent> evList = new List<ExpeditionEvent>();
        for (int i = 0; i < curData.expedition_event.Length; i++) {
            if (curData.expedition_event[i].event_number == eventID) {
                evList.Add(curData.expedition_event[i]);
            }
        }
        return evList.ToArray();
    }

    /// <summary>
    /// The index is clamped to 0..1000, so IDs of 0 or below read element 0 and ID 5 reads element
    /// 4; an ID past the array length still throws.
    /// </summary>
    public ExpeditionRevenue GetExpeditionRevenue(int revenueScenarioID) {
        return curData.expedition_revenue[Mathf.Clamp(revenueScenarioID - 1, 0, 1000)];
    }
    /// <summary>
    /// 1-based complexity ID turned into an array index.
    /// </summary>
    public ExpeditionComplexity GetExpeditionCmplexity(int complexityID) {
        return curData.expedition_complexity[complexityID - 1];
    }
    /// <summary>
    /// 1-based commander ID turned into an array index.
    /// </summary>
    public ExpeditionCommander GetExpeditionCommander(int id) {
        return curData.expedition_commander[id - 1];
    }
    /// <summary>
    /// 1-based rank ID turned into an array index.
    /// </summary>
    public ExpeditionCommanderRank GetExpeditionCommanderRank(int rankID) {
        return curData.expedition_commander_rank[rankID - 1];
    }
    /// <summary>
    /// Treats expedition_return_price as tiers sorted by rising return_time and returns the price
    /// of the tier whose range holds returningTime. With tiers at 0, 60 and 300 priced 1, 2 and 5,
    /// a time of 20 gives 1, 100 gives 2, and 500 falls through to the last tier's 5. A time below
    /// the first tier never matches and also ends at the last tier; an empty table throws.
    /// </summary>
    public int GetExpeditionReturnPrice(int returningTime) {
        ExpeditionReturnPrice a = curData.expedition_return_price[0];
        for (int i = 1; i < curData.expedition_return_price.Length; i++) {
            if (returningTime >= a.return_time && returningTime < curData.expedition_return_price[i].return_time) {
                return a.donate_currency;
            }
            a = curData.expedition_return_price[i];
        }
        return a.donate_currency;
    }

    /// <summary>
    /// Same tier walk over commanders_points_from, returning the whole entry for the range that
    /// holds commander_points, or the last entry when no range matches.
    /// </summary>
    public ExpeditionCommanderPrice GetExpeditionCommanderPrice(int commander_points) {
        ExpeditionCommanderPrice a = curData.expedition_commander_price[0];
        for (int i = 1; i < curData.expedition_commander_price.Length; i++) {
            if(commander_points >= a.commanders_points_from && commander_points < curData.expedition_commander_price[i].commanders_points_from) {
                return a;
            }
            a = curData.expedition_commander_price[i];
        }
        return a;
    }
    /// <summary>
    /// 1-based daily bonus ID; ID 1 reads element 0.
    /// </summary>
    public DailyBonus GetDailyBonus(int dailyID) {
        return curData.daily_bonus[dailyID - 1];
    }

    /// <summary>
    /// 1-based chain chest ID; ID 1 reads element 0.
    /// </summary>
    public ChainChests GetChest(int id) {
        return curData.inapp_chain[id - 1];
    }

    /// <summary>
    /// 1-based chest bonus ID; ID 1 reads element 0.
    /// </summary>
    public ChestsBonus GetChestBonus(int id) {
        return curData.inapp_chest[id - 1];
    }

    /// <summary>
    /// Gold reads element 0 and every other resource type reads element 1.
    /// </summary>
    public UnitHospitalPrice UnitHospitalTaxCoof(ResourceType resourceType) {
        return curData.unit_hospital_price[resourceType == ResourceType.Gold ? 0 : 1];
    }

    /// <summary>
    /// Static accessor object created by the field initializer and shared by all callers.
    /// </summary>
    public static Singleton<StaticData> Instance = new Singleton<StaticData>();
}
