using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    // The rules of the server stand-in that the league and the raids rest on, played by players over its commands.
    public class LeagueRushServerTests : ServerRun
    {
        int Constant(string name) => (int)server.Static["constants"].AsArray().First(c => (string)c["name"] == name)["value"];

        // Fights only in the second phase, each other member once and only the one found; the reward only in the third
        // phase, once, by place (wins, then fewest losses); trophies from the loser to the winner; then a new tournament.
        [Fact]
        public void Tournament_phases_fights_places_and_rewards()
        {
            OtherPlayer a = new OtherPlayer(server), b = new OtherPlayer(server), c = new OtherPlayer(server);
            // Joining is refused until a defence army is saved.
            Assert.Equal("error", Status(a.Send("tournament_join")));
            foreach (OtherPlayer p in new[] { a, b, c })
            {
                p.Send("tournament_defence_save", "units", "1:0:0:0");
                Assert.Equal(1, Value(p.Send("tournament_join"), "league_id"));
            }
            // A second join in the same tournament is refused.
            Assert.Equal("error", Status(a.Send("tournament_join")));
            // Searching is refused in the first phase.
            Assert.Equal("error", Status(a.Send("tournament_fight_search")));

            server.MoveTournamentStart(a.Id, Constant("TOURNAMENT_FIRST_PHASE_COOLDOWN"));
            Assert.Equal(b.Id, (int)a.Send("tournament_fight_search")["opponent_model"]["user_model"]["id"]);
            // Only the opponent found can be fought; c has not been found yet.
            Assert.Equal("error", Status(a.Send("tournament_fight_finish", "opponent_id", c.Id.ToString(), "is_win", "1")));
            a.Send("tournament_fight_finish", "opponent_id", b.Id.ToString(), "is_win", "0");
            // After the fight with b, the next search finds c: each member is fought once.
            Assert.Equal(c.Id, (int)a.Send("tournament_fight_search")["opponent_model"]["user_model"]["id"]);
            JsonNode won = a.Send("tournament_fight_finish", "opponent_id", c.Id.ToString(), "is_win", "1");
            // Refused: no member is left to fight.
            Assert.Equal("error", Status(a.Send("tournament_fight_search")));
            Assert.Equal(Constant("TOURNAMENT_FIGHT_WIN_TROPHIES"), Value(won, "trophies"));
            Assert.Equal(Constant("TOURNAMENT_FIGHT_WIN_TROPHIES"), Value(b.Send("tournament_update"), "trophies"));
            // c lost without trophies and stays at 0, not below.
            Assert.Equal(0, Value(c.Send("tournament_update"), "trophies"));
            Assert.Equal("error", Status(a.Send("tournament_reward")));

            server.MoveTournamentStart(a.Id, Constant("TOURNAMENT_SECOND_PHASE_COOLDOWN"));
            JsonNode league = server.Static["league"][1];
            // b has one win and no loss, a one win and one loss, c no win: wins, then fewest
            // losses, give b, a, c.
            foreach (var (p, prize) in new[] { (b, "1"), (a, "2"), (c, "3") })
            {
                int crystals = Value(p.Send("tournament_update"), "donate_currency");
                JsonNode reward = p.Send("tournament_reward");
                // The first place's experience brings level 2, with its crystals.
                int levelCrystals = prize == "1" ? (int)server.Static["exp_level"][1]["reward_donate_currency"] : 0;
                Assert.Equal(prize == "1" ? 2 : 1, Value(reward, "level"));
                Assert.Equal(crystals + (int)league["tourn_win_" + prize + "_donate_currency"] + levelCrystals, Value(reward, "donate_currency"));
                // All three move to league 2, whatever their place.
                Assert.Equal(2, Value(reward, "league_id"));
            }
            // The reward is given only once.
            Assert.Equal("error", Status(a.Send("tournament_reward")));
            JsonNode next = a.Send("tournament_join");
            Assert.Equal(2, (int)next["tournament"]["league_id"]);
            Assert.Equal(1, (int)next["tournament"]["phase"]);
        }

        // A search after the cooldown costs gold, during it crystals (none left: refused); a raid only on the opponent
        // found; a lost raid moves no gold and gives the defender rating; revenge only on a raid won against the player;
        // the leaderboards of a country hold only its players.
        [Fact]
        public void Raid_prices_cooldown_results_and_revenge()
        {
            OtherPlayer attacker = new OtherPlayer(server), defender = new OtherPlayer(server);
            JsonNode balance = server.Static["rush"][0];
            int gold = Value(attacker.Send("rush_list"), "gold");
            // Research is refused before a first search.
            Assert.Equal("error", Status(attacker.Send("rush_research")));
            JsonNode found = attacker.Send("rush_search");
            Assert.Equal(gold - (int)balance["condition_gold_search"], Value(found, "gold"));
            // A second search during the cooldown is refused; only a research for crystals is
            // allowed.
            Assert.Equal("error", Status(attacker.Send("rush_search")));
            int crystals = Value(found, "donate_currency");
            // Each research costs the reset price and finds the defender, the only other player;
            // once fewer crystals than the price are left, it is refused.
            for (; crystals >= Constant("RUSH_SEARCH_COOLDOWN_RESET_DONATE_CURRENCY_PRICE"); crystals -= Constant("RUSH_SEARCH_COOLDOWN_RESET_DONATE_CURRENCY_PRICE"))
                Assert.Equal(defender.Id, (int)attacker.Send("rush_research")["opponent_model"]["user_model"]["id"]);
            Assert.Equal("error", Status(attacker.Send("rush_research")));

            // A raid on the player himself is refused: it is not the opponent found.
            Assert.Equal("error", Status(attacker.Send("rush_fight_finish", "opponent_id", attacker.Id.ToString(), "is_win", "1", "stars_count", "3")));
            JsonNode lost = attacker.Send("rush_fight_finish", "opponent_id", defender.Id.ToString(), "is_win", "0", "stars_count", "0");
            // A lost raid leaves the gold where the search left it.
            Assert.Equal(gold - (int)balance["condition_gold_search"], Value(lost, "gold"));
            Assert.Equal(1, Value(lost, "rush_battles_loose"));
            JsonNode defended = defender.Send("rush_list");
            Assert.Equal(10, Value(defended, "rush_defender_rating"));
            Assert.Equal(0, (int)defended["rush_list"]["defends"][0]["is_win"]);
            // Revenge is refused: the attacker lost, so no raid was won against the defender.
            Assert.Equal("error", Status(defender.Send("rush_fight_revenge", "opponent_id", attacker.Id.ToString())));

            // Both players are in country ZZ, and none in RU.
            Assert.Equal(2, defender.Send("user_leaderboard_level", "contry_code", "ZZ")["users_list"].AsArray().Count);
            Assert.Empty(defender.Send("user_leaderboard_trophies", "contry_code", "RU")["users_list"].AsArray());
        }
    }
}
