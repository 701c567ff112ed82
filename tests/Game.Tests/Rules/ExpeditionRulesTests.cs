using System;
using Xunit;

namespace Game.Tests.Rules
{
    public class ExpeditionRulesTests : IDisposable
    {
        readonly RuleScene scene = new RuleScene();

        public void Dispose()
        {
            scene.Dispose();
        }

        // A lost expedition's return price is the step of the time it was away; a commander's price and rank the step of
        // the commander points held (the last step from there on).
        [Fact]
        public void Return_and_commander_prices_follow_their_steps()
        {
            // 3599 s is still below the 3600 step, so the price is 5. 3600 reaches 20, and 100000
            // stays on the last step, 50. Commander points 2 fall in the first step (rank 1), 3
            // open the second (40), and 50 stay there.
            RuleScene.LoadStatic("'expedition_return_price':[{'id':1,'return_time':0,'donate_currency':5},{'id':2,'return_time':3600,'donate_currency':20},{'id':3,'return_time':7200,'donate_currency':50}]," +
                "'expedition_commander_price':[{'id':1,'commanders_points_from':0,'commander_rank_id':1,'donate_currancy':20},{'id':2,'commanders_points_from':3,'commander_rank_id':2,'donate_currancy':40}]");
            StaticData data = StaticData.Instance.Get;

            Assert.Equal(5, data.GetExpeditionReturnPrice(3599));
            Assert.Equal(20, data.GetExpeditionReturnPrice(3600));
            Assert.Equal(50, data.GetExpeditionReturnPrice(100000));
            Assert.Equal(1, data.GetExpeditionCommanderPrice(2).commander_rank_id);
            Assert.Equal(40, data.GetExpeditionCommanderPrice(3).donate_currancy);
            Assert.Equal(2, data.GetExpeditionCommanderPrice(50).commander_rank_id);
        }

        // The commanders the server lists: those with no expedition are free to send, each counts its rank's points.
        [Fact]
        public void Commanders_are_free_or_on_their_expedition()
        {
            RuleScene.LoadStatic("'expedition_commander':[{'id':1,'rank_id':1,'gold_bonus':0.1},{'id':2,'rank_id':2,'infantry_bonus':0.15}]," +
                "'expedition_commander_rank':[{'id':1,'commander_points':1},{'id':2,'commander_points':2}]");
            ExpeditionController expeditions = RuleScene.Add<ExpeditionController>();
            // Entries 7 and 8 have no expedition (user_expedition_id 0), so they are free. Entry 9
            // is away on expedition 4.
            OnlineBuffer.Instance.ParseExpeditionsCommanders(SimpleJSON.JSONNode.Parse(RuleScene.J(
                "[{'id':7,'commander_id':1,'user_expedition_id':0},{'id':8,'commander_id':2,'user_expedition_id':0},{'id':9,'commander_id':1,'user_expedition_id':4}]")));

            Assert.Equal(3, expeditions.TotalCommanderCount);
            // All three commanders count, including the one away: rank points 1 + 2 + 1 = 4.
            Assert.Equal(4, expeditions.CommanderValue);
            Assert.Equal(2, expeditions.FreeExpeditionCommaders.Count);
            // Looked up by commander_id, this returns the listed entry's id (8). With no free
            // commander of that id, it returns -1.
            Assert.Equal(8, expeditions.GetFreeCommanderWithID(2));
            Assert.Equal(-1, expeditions.GetFreeCommanderWithID(3));
            Assert.Equal(ExpeditionCommanderBonus.INFANTRY, expeditions.FreeExpeditionCommaders[1].bonusType);
        }
    }
}
