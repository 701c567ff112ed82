using System;
using SimpleJSON;
using Xunit;

namespace Game.Tests.Rules
{
    // Prices, conditions, capital levels and limits, hourly taxes: static rows parsed by StaticData as at login,
    // the player's cities parsed by OnlineBuffer from a login answer, his capital buildings added to CapitalController.
    public class BalanceRulesTests : IDisposable
    {
        /// <summary>
        /// The field is set before the constructor body runs, so the static rows load into this
        /// scene.
        /// </summary>
        readonly RuleScene scene = new RuleScene();

        public BalanceRulesTests()
        {
            RuleScene.LoadStatic(
                "'conditions':[{'id':1,'time':60,'gold':500,'gems':200,'magic_dust':5,'user_level':2,'capital_building_id':1,'capital_building_level':2}," +
                "{'id':2,'capital_building_id':1,'capital_building_level':4},{'id':3,'capital_building_id':9,'capital_building_level':5}," +
                "{'id':4,'capital_building_id':1,'capital_building_level':6}]," +
                "'rewards':[{'id':10,'tax_gold_bonus':30,'tax_gems_bonus':7},{'id':11,'tax_gold_bonus':1000},{'id':12,'tax_gold_bonus':5,'tax_gems_bonus':2}]," +
                "'capital_building':[{'id':2,'levels':[{'capital_building_level':1,'build_condition_1_id':1}," +
                "{'capital_building_level':2,'build_condition_1_id':3,'build_condition_2_id':2},{'capital_building_level':3,'build_condition_1_id':4}]}," +
                "{'id':3,'levels':[{'capital_building_level':1,'stats':[{'capital_building_stat_id':1,'value':60}]}," +
                "{'capital_building_level':2,'stats':[{'capital_building_stat_id':1,'value':100}]}]," +
                "'hq_limit':[{'hq_level':3,'buildings_amount':2},{'hq_level':1,'buildings_amount':1},{'hq_level':5,'buildings_amount':4}]}," +
                "{'id':17,'levels':[{'capital_building_level':1,'stats':[{'capital_building_stat_id':2,'value':40}]}]}]," +
                "'capital_building_instant':[{'time_from':0,'time_to':60,'donate_currency':1},{'time_from':61,'time_to':3600,'donate_currency':10}," +
                "{'time_from':3601,'time_to':86400,'donate_currency':50}]," +
                "'islands':[{'id':1,'cities':[{'id':1,'island_id':1,'type':1,'occupation_reward_id':10},{'id':2,'island_id':1,'type':1,'occupation_reward_id':11}]}]," +
                "'city_buildings':[{'id':5,'condition_city_type_id_from':1,'condition_city_type_id_to':2,'reward_id':12}]");
            // Town hall 3, two houses (levels 2 and 1), a mill.
            int[,] buildings = { { BuildingTypes.TOWNHALL, 3, 0 }, { BuildingTypes.HOUSES, 2, 1 }, { BuildingTypes.HOUSES, 1, 2 }, { BuildingTypes.WINDMILL, 1, 0 } };
            for (int i = 0; i < buildings.GetLength(0); i++)
                CapitalController.Instance.AddBuilding(new CapitalBuilding { BuildingID = buildings[i, 0], Level = buildings[i, 1], PlaceID = buildings[i, 2] });
            // Only city 1 is captured, with building 5 standing. City 2's reward of 1000 never
            // counts.
            OnlineBuffer.Instance.ParseUserCities(JSONNode.Parse(RuleScene.J(
                "[{'id':100,'city_id':1,'buildings':[{'id':7,'city_id':100,'building_id':5}]}]")));
        }

        public void Dispose()
        {
            scene.Dispose();
        }

        // A build's price and wait come from its condition row ("gems" is provision); a speed-up's price from the range of the time left.
        [Fact]
        public void Conditions_and_speed_up_prices_come_from_their_rows()
        {
            ConditionInfo condition = BalanceController.Instance.getConditionInfo(1);
            // The "gems" column is read as Provision.
            Assert.Equal(new[] { 60, 500, 200, 5, 2, 1, 2 }, new[] { condition.Time, condition.Gold, condition.Provision, condition.MagicDust,
                condition.UserLevel, condition.CapitalBuildingID, condition.CapitalBuildingLevel });
            // 61 falls in the 61–3600 row, giving 10. 200000 lies past every range and takes the
            // last row's 50.
            Assert.Equal(10, BalanceController.Instance.GetSpeedUpPrice(61));
            Assert.Equal(50, BalanceController.Instance.GetSpeedUpPrice(200000));
        }

        // The build card and the town hall window: which town hall level a building level needs (other buildings'
        // conditions do not count), and the highest level the current town hall allows.
        [Fact]
        public void Capital_levels_need_the_town_hall_of_their_conditions()
        {
            CapitalBuildingInfo barracks = BalanceController.Instance.GetCapitalBuilding(2);
            // Level 1 needs building 1 at 2. Level 2 has building 9 at 5 (not counted) and
            // building 1 at 4, so 4. Level 7 has no row, so 0.
            Assert.Equal(2, barracks.GetCityHallNeededLevel(1));
            Assert.Equal(4, barracks.GetCityHallNeededLevel(2));
            Assert.Equal(0, barracks.GetCityHallNeededLevel(7));
            // Town hall 1 is below level 1's need of 2, giving 0. Hall 3 allows level 1, and hall
            // 4 allows level 2. Level 3 needs 6.
            Assert.Equal(0, barracks.GetMaxLevelWithTownHall(1));
            Assert.Equal(1, barracks.GetMaxLevelWithTownHall(3));
            Assert.Equal(2, barracks.GetMaxLevelWithTownHall(4));
        }

        // Houses are not unique: the town hall (level 3) allows 2; the third needs town hall 5, and past the last limit
        // the highest town hall level is named.
        [Fact]
        public void Building_count_limits_follow_the_town_hall_level()
        {
            CapitalBuildingInfo houses = BalanceController.Instance.GetCapitalBuilding(BuildingTypes.HOUSES);
            // The hq_limit rows are unordered. Town hall 3's row allows 2.
            Assert.Equal(2, houses.GetCurrentBuildingLimit());
            // With 2 houses, the next limit is hall 5's 4. At 4, past the last limit, the highest
            // hall level 5 is named. With 0, hall 1 is named.
            Assert.Equal(5, houses.GetCityHallCondition(2));
            Assert.Equal(5, houses.GetCityHallCondition(4));
            Assert.Equal(1, houses.GetCityHallCondition(0));
        }

        // Hourly income: houses (stat 1) and mills (stat 2) of their level, plus each captured city's capture reward and
        // its buildings' rewards; the shop packs add that income times their tax hours.
        [Fact]
        public void Taxes_per_hour_and_shop_amounts_with_tax()
        {
            RuleScene.Add<MainController>().UpdateTaxPerHour();

            // Houses at level 2 and 1 give 100 + 60. City 1's capture reward adds 30 and its
            // building adds 5, for 195.
            Assert.Equal(100 + 60 + 30 + 5, MainController.goldTaxPerHour);
            // The mill's 40, plus the 7 and 2 gem bonuses, makes 49.
            Assert.Equal(40 + 7 + 2, MainController.prodTaxPerHour);
            // 1000 plus 195 for each of 3 tax hours: 1585.
            Assert.Equal(1000 + 3 * 195, MainController.GetShopCurrencyWithTax(1000, MainController.goldTaxPerHour, 3));
        }
    }
}
