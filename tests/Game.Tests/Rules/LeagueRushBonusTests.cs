using System;
using SimpleJSON;
using Xunit;

namespace Game.Tests.Rules
{
    // League, raid history and daily bonus, from the server's answers parsed as the game does.
    public class LeagueRushBonusTests : IDisposable
    {
        /// <summary>
        /// The tournament's start_timestamp. The phase timers count from it.
        /// </summary>
        const int Start = 1000000;
        readonly RuleScene scene = new RuleScene();

        public LeagueRushBonusTests()
        {
            RuleScene.Add<LeagueController>();
            // Phase 1 lasts 3600 s and phase 2 another 600 s. League 4 pays 30, 20 or 10 for
            // places 1 to 3 and 5 for any other place.
            RuleScene.LoadStatic("'constants':[{'name':'TOURNAMENT_FIRST_PHASE_COOLDOWN','value':3600},{'name':'TOURNAMENT_SECOND_PHASE_COOLDOWN','value':600}]," +
                "'league':[{'id':4,'tourn_win_1_donate_currency':30,'tourn_win_2_donate_currency':20,'tourn_win_3_donate_currency':10,'tourn_win_other_donate_currency':5}]");
            ServerController.UserID = 1;
        }

        public void Dispose()
        {
            scene.Dispose();
        }

        static JSONNode Node(string json)
        {
            return JSONNode.Parse(RuleScene.J(json));
        }

        /// <summary>
        /// User 1 is the player. Only phase 3 marks its reward as collected.
        /// </summary>
        static void Tournament(int phase, int myAttacksWon)
        {
            OnlineBuffer.Instance.ParseTournament(Node("{'id':5,'league_id':4,'start_timestamp':" + Start + ",'phase':" + phase + ",'members':[" +
                "{'user_id':1,'attacks_won':" + myAttacksWon + ",'defends_lose':2,'is_rewarded':" + (phase == 3 ? 1 : 0) + "}," +
                "{'user_id':2,'attacks_won':2,'defends_won':1},{'user_id':3,'attacks_won':1,'attacks_lose':1},{'user_id':4,'defends_won':1,'defends_lose':2}]," +
                "'fights':[{'id':1,'attacker_user_id':1,'defender_user_id':2,'is_win':1},{'id':2,'attacker_user_id':3,'defender_user_id':1,'is_win':0}]}"));
        }

        // Tournament table: wins (attacks and defences), then fewest losses, then user id; places follow each new
        // answer; each other member may be attacked once.
        [Fact]
        public void League_members_rank_by_wins_and_losses()
        {
            // Wins: user 2 has 3, user 3 has 1 with 1 loss, and users 1 and 4 each have 1 with 2
            // losses. The user id breaks that tie, so 1 comes before 4. The player has attacked
            // user 2, leaving 2 of 3 battles.
            Tournament(1, 1);
            LeagueController league = LeagueController.Instance;
            Assert.Equal(new[] { 2, 3, 1, 4 }, new[] { league.getMember(0).PlayerID, league.getMember(1).PlayerID, league.getMember(2).PlayerID, league.getMember(3).PlayerID });
            Assert.Equal(3, league.GetPlayerPlace(1));
            // A user not in the table has place 0.
            Assert.Equal(0, league.GetPlayerPlace(99));
            Assert.Equal(2, league.GetBattlesLeft());
            Assert.True(league.isJoined());

            // 5 attack wins put the player above user 2's 3.
            Tournament(1, 5);
            Assert.Equal(1, league.GetPlayerPlace(1));
        }

        // League ids hold three divisions each (1-3 league 1, 4-6 league 2); the phase timers run from the start
        // (phase 1 for its cooldown, phase 2 after it); the reward by place; a collected reward phase leaves the league.
        [Fact]
        public void Divisions_phase_timers_and_rewards()
        {
            // Id 1 is league 1, division 1. Id 4 is league 2, division 1. Id 6 is league 2,
            // division 3.
            Assert.Equal(new[] { 1, 1, 2, 1, 2, 3 }, new[] { LeagueController.GetBasicLeague(1), LeagueController.GetDivision(1),
                LeagueController.GetBasicLeague(4), LeagueController.GetDivision(4), LeagueController.GetBasicLeague(6), LeagueController.GetDivision(6) });
            Assert.Equal(0, LeagueController.GetDivision(0));

            Tournament(1, 1);
            ServerController.Instance.PingOk("{\"timestamp\":" + (Start + 100) + "}");
            // 100 s into phase 1: 3600 - 100 = 3500 left.
            Assert.InRange(LeagueController.Instance.GetLeagueTimer(), 3499, 3500);
            Tournament(2, 1);
            // Phase 2 ends 3600 + 600 s after the start: 4100 left.
            Assert.InRange(LeagueController.Instance.GetLeagueTimer(), 4099, 4100);

            LeagueController league = LeagueController.Instance;
            // Place 7 takes the "other" reward, 5.
            Assert.Equal(new[] { 30, 20, 10, 5 }, new[] { league.getRewardInfo(4, 1).donate_currency, league.getRewardInfo(4, 2).donate_currency,
                league.getRewardInfo(4, 3).donate_currency, league.getRewardInfo(4, 7).donate_currency });

            // A phase 3 with the reward collected zeroes the timer and the player's league.
            Tournament(3, 1);
            Assert.Equal(0, LeagueController.Instance.GetLeagueTimer());
            Assert.Equal(0, Player.LeagueID);
        }

        // Raid history, latest first: own attacks are won or lost; defences the attacker won may be avenged, the
        // others were defended. The attacking army counts each unit type once with its number.
        [Fact]
        public void Rush_history_states_and_order()
        {
            // By timestamp 400, 300, 200, 100, the order is 4, 2, 3, 1. Defence 3 was won by its
            // attacker, so it may be avenged. Defence 4 was lost by its attacker, so it was
            // defended. Unit 4 appears twice and counts 2.
            OnlineBuffer.Instance.ParseRush(Node("{'attacks':[{'id':1,'attacker_id':1,'defender_id':7,'is_win':1,'timestamp':100}," +
                "{'id':2,'attacker_id':1,'defender_id':8,'is_win':0,'timestamp':300}],'defends':[{'id':3,'attacker_id':9,'defender_id':1,'is_win':1," +
                "'timestamp':200,'units':[{'unit_id':4,'unit_level':2},{'unit_id':4,'unit_level':2},{'unit_id':6}]},{'id':4,'attacker_id':10,'defender_id':1,'is_win':0,'timestamp':400}]}"));

            RushRes[] rush = Player.rushInfo.rush.ToArray();
            Assert.Equal(new[] { 4, 2, 3, 1 }, Array.ConvertAll(rush, r => r.id));
            Assert.Equal(new[] { RushState.DEFENDED, RushState.LOOSE, RushState.REVENGE, RushState.WIN }, Array.ConvertAll(rush, r => r.State));
            Assert.Equal(new[] { 10, 8, 9, 7 }, Array.ConvertAll(rush, r => r.OpponentID));
            Assert.Equal(new[] { 2, 1 }, new[] { rush[2].UnitsInfo[4].unitsCount, rush[2].UnitsInfo[6].unitsCount });

            // An empty answer replaces the history instead of adding to it.
            OnlineBuffer.Instance.ParseRush(Node("{'attacks':[],'defends':[]}"));
            Assert.Empty(Player.rushInfo.rush);
        }

        // The daily chest: the last item of the user's daily_bonus list is the next bonus (its id is sent to obtain it);
        // after obtaining, the one obtained is the current one; an empty list means no bonus.
        [Fact]
        public void Daily_bonus_next_and_current()
        {
            DailyBonusController daily = OnlineBuffer.Instance.dailyBonusController;
            JSONNode login = Node("[{'id':5,'daily_bonus_id':1,'timestamp':100}]");
            daily.Parse(login[login.Count - 1]);
            Assert.True(DailyBonusController.IsHaveBonus);
            Assert.Equal(new[] { 5, 1, 100 }, new[] { daily.NextBonusData.serverBonusID, daily.NextBonusData.dailyBonusID, daily.NextBonusData.startTime });

            JSONNode obtained = Node("[{'id':5,'daily_bonus_id':1,'timestamp':100},{'id':6,'daily_bonus_id':2,'timestamp':200}]");
            daily.Parse(obtained[obtained.Count - 1]);
            // The bonus obtained (daily_bonus 1) is now the current one. The list's new last item
            // (id 6) is the next.
            Assert.Equal(new[] { 1, 6, 2, 200 }, new[] { daily.CurBonusData.dailyBonusID, daily.NextBonusData.serverBonusID, daily.NextBonusData.dailyBonusID, daily.NextBonusData.startTime });

            JSONNode none = Node("[]");
            daily.Parse(none[none.Count - 1]);
            Assert.False(DailyBonusController.IsHaveBonus);
        }
    }
}
