using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The rating tops through the program as the start joins it, with other players of the server.
    public class RatingTests : ProgramRun
    {
        [Fact]
        public void TopsByTrophiesAndLevelListThePlayersInOrder()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();

            // Two other players: the first wins a league fight against the second and has trophies.
            OtherPlayer winner = new OtherPlayer(server), loser = new OtherPlayer(server);
            foreach (OtherPlayer other in new[] { winner, loser })
            {
                other.Send("user_set_name", "name", other == winner ? "Winner" : "Loser");
                // Each defence is saved before joining the tournament.
                other.Send("tournament_defence_save", "units", "1:0:0:0");
                other.Send("tournament_join");
            }
            // The winner's tournament start is shifted by LeaguePhase1Time before the fight
            // commands.
            server.MoveTournamentStart(winner.Id, BalanceController.LeaguePhase1Time);
            winner.Send("tournament_fight_search");
            winner.Send("tournament_fight_finish", "opponent_id", loser.Id.ToString(), "is_win", "1");

            // The rating window opens on the world top by trophies: the winner first, then the others by id.
            Interface.Instance.OpenTopRating();
            RatingTopWindow window = Interface.Instance.RatingWindow.GetComponent<RatingTopWindow>();
            // Three players: the one logged in and the two others.
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.TopLevelList.Count == 3, 30f));
            TopRatingElement[] rows = TopRatingList.Instance.ContentGroups[0].ElementsList.Cast<TopRatingElement>().ToArray();
            // Inactive rows are pooled and left out. Players with equal trophies go by id, and the
            // logged-in player registered before the other two.
            Assert.Equal(new[] { "Winner", Player._Name, "Loser" }, rows.Where(r => r.gameObject.activeSelf).Select(r => r.Name.text));
            Assert.Equal(new[] { "1", "2", "3" }, rows.Take(3).Select(r => r.Rank.text));
            // The winner's trophies equal one fight win's constant.
            Assert.Equal((int)BalanceController.Instance.ConstantList["TOURNAMENT_FIGHT_WIN_TROPHIES"] + "", rows[0].Throphy.text);
            Assert.Equal("2", window.PlayerRank.text);

            // The level tab of the player's country: all of level 1, so by id; the player first.
            window.PressTop(4);
            Assert.True(PlayerLoop.RunUntil(() => window.PlayerRank.text == "1", 30f));
            Assert.Equal(new[] { Player._Name, "Winner", "Loser" }, rows.Take(3).Select(r => r.Name.text));
            Assert.Equal("4/4", window.PageLabel.text);
        }
    }
}
