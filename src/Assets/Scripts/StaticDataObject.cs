/*
 * Holds the game's static balance data as one Unity asset. StaticObject is a ScriptableObject
 * whose only field is a Data record, and Data gathers one array per table: constants, rewards,
 * units, clans, science, magic, storyline, expeditions, in-app offers and more. Every class
 * declared here is marked Serializable so Unity can store the whole tree inside the asset. The
 * records are plain public fields with no behaviour, and other code reads them through Data's
 * arrays.
 */
using System;
using UnityEngine;
using StaticClasses;

public class StaticObject : ScriptableObject
{
    public StaticClasses.Data data;
}

namespace StaticClasses
{
    [Serializable]
    public class Data
    {
        public int static_version;
        public Constants[] constants;

        public Condition[] conditions;
        public Reward[] rewards ;

        public ExpLevel[] exp_level ;
        public Island[] islands ;
        public CityTax[] city_tax ;
        public CityBuilding[] city_buildings;
        public CityBuildingsPrice[] city_building_prices;
        public CapitalBuilding[] capital_building ;
        /// <summary>
        /// UnitStat backs four tables here (capital_building_stat, unit_stats, unit_types and
        /// science_bonus), so a field added to UnitStat appears in every one of them.
        /// </summary>
        public UnitStat[] capital_building_stat;
        /// <summary>
        /// UnitInstant likewise backs both capital_building_instant and unit_instant.
        /// </summary>
        public UnitInstant[] capital_building_instant;


        public QuestGroup[] quest_groups ;
        public QuestPointLimit[] quest_points ;

        public StaticUnit[] units ;
        public StaticUnitDonate[] donate_units;

        public UnitStat[] unit_stats;
        public UnitStat[] unit_types;

        public UnitInstant[] unit_instant;
        public UnitBoost[] unit_boost;

        public League[] league;
        public ClanCountries[] clan_country;
        public ClanLevel[] clan_level;

        public UnitStat[] science_bonus;

        public ScienceCommon[] science_common;
        public ScienceWar[] science_unit;

        public Tutorial[] tutorial;

        public Magic[] magic;
        public MagicStat[] magic_stats;


        public ClanWarBattle[] clan_war_battle;
        public ClanWarReward[] clan_war ;

        public InappPackage[] inapp_package ;
        public InappStock[] inapp_stock ;

        public StoryLine[] storyline;

        public Rush[] rush;
        //експедиции
        public ExpeditionLevel[] expedition_level ;
        public ExpeditionEvent[] expedition_event ;
        public ExpeditionComplexity[] expedition_complexity ;
        public ExpeditionRevenue[] expedition_revenue ;
        public ExpeditionReturnPrice[] expedition_return_price ;
        public ExpeditionCommander[] expedition_commander ;
        public ExpeditionCommanderRank[] expedition_commander_rank ;
        public ExpeditionCommanderPrice[] expedition_commander_price ;

        public DailyBonus[] daily_bonus;
        /// <summary>
        /// ChestsBonus and ChainChests both derive from BuyDataBase, so each inapp_chest and
        /// inapp_chain entry carries the shared purchase fields as well as its own.
        /// </summary>
        public ChestsBonus [] inapp_chest;
        public ChainChests[] inapp_chain;
        public CapitalBuilder[] inapp_builder;


        public UnitHospitalPrice[] unit_hospital_price;
    }


    [Serializable]
    public class Rush
    {
        //помощник для вторженя в замок игрока
        public int id;
        public int user_level;
        public int condition_gold_search;
        public int condition_gold_change;
        public int condition_time_search;
        
        /// <summary>
        /// The gold reward limit comes in two forms side by side: a float percentage and an int
        /// absolute amount.
        /// </summary>
        public float reward_gold_limit_percent;
        public int reward_gold_limit_absolute;
        
        public int reward_min_from;
        public int reward_min_to;

        public int max_opponent_level;
    }
    [Serializable]
    public class FightControl
    {
        public int id;
        public int count;
        public int condition_id;
    }

    [Serializable]
    public class ExpeditionLevel
    {
        public int id;
        public int expedition_level;
        public int expedition_exp;
        public int expedition_command_points;
        public int command_points_per_slot;
        public int expedition_number;
        public int commander_slots;
    }
    [Serializable]
    public class ExpeditionEvent
    {
        public int id;
        public int event_number;
        public string description;
    }
    [Serializable]
    public class ExpeditionComplexity
    {
        public int id;
        /// <summary>
        /// expedition_scenario_id also appears in ExpeditionRevenue, which holds float gold, gems,
        /// donate-currency and magic-dust values for a scenario.
        /// </summary>
        public int expedition_scenario_id;
        public int event_number;
        public int expedition_value;
        public int revenue;
        public int expedition_exp;
    }
    [Serializable]
    public class ExpeditionRevenue
    {
        public int id;
        public int expedition_scenario_id;
        public float gold;
        public float gems;
        public float donate_currency;
        public float magic_dust;
    }
    [Serializable]
    public class ExpeditionReturnPrice
    {
        public int id;
        public int return_time;
        public int donate_currency;
    }
    [Serializable]
    public class ExpeditionCommander
    {
        public int id;
        public int rank_id;
        public string name;

        /// <summary>
        /// Bonuses are stored as separate floats: one per resource, one per experience kind and one
        /// per unit class.
        /// </summary>
        public float gold_bonus;
        public float gems_bonus;
        public float donate_currency_bonus;
        public float magic_point_bonus;

        public float exp_bonus;

        public float expedition_exp_bonus;
        public float come_back_bonus;
        public float expedition_value_bonus;

        public float infantry_bonus;
        public float shooter_bonus;
        public float cavalery_bonus;
        
        /// <summary>
        /// Next to the per-kind fields, a commander also carries a single typed bonus and its float
        /// amount.
        /// </summary>
        public ExpeditionCommanderBonus bonusType;
        public float curBonusAmount;
    }
    [Serializable]
    public class ExpeditionCommanderPrice
    {
        public int id;
        public int commanders_points_from;
        public int commander_rank_id;
        public int donate_currancy;
    }
    [Serializable]
    public class ExpeditionCommanderRank
    {
        public int id;
        public string name;
        public int revenue_condition;
        public int chance_to_get;
        public int commander_points;
    }
    /// <summary>
    /// Shared base for purchasable packages: package_id is a string key, and gold and gems each
    /// have a one-off amount and a per-hour tax amount.
    /// </summary>
    [Serializable]
    public class BuyDataBase
    {
        public int id;
        public string package_id;
        public int donate_currency;
        public int gold;
        public int gold_tax_hour;
        public int gems;
        public int gems_tax_hour;
    }
    [Serializable]
    public class ChestsBonus : BuyDataBase
    {
        public int cooldown;
        public int magic_dust;
        public int unit_count;
    }
    [Serializable]
    public class ChainChests : BuyDataBase
    {
        /// <summary>
        /// ChainChests adds its own donate-currency price next to the inherited donate_currency
        /// amount, plus magic dust and an int profit.
        /// </summary>
        public int price_donate_currency;

        public int magic_dust;

        public int profit;
    }
}
