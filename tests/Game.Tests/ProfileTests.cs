using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Another player's profile through the program as the start joins it: from the chat and from the clan's member list.
    public class ProfileTests : ClanRun
    {
        [Fact]
        public void AnotherPlayersProfileShowsThePlayerAndInvitesToTheClan()
        {
            StartGame();
            OtherPlayer other = new OtherPlayer(server);
            other.Send("user_set_name", "name", "Wanderer");
            other.Send("chat_global_send", "message", "Anyone?");
            // The command points come from the server's own profile answer, to compare with what
            // the window shows.
            int points = (int)other.Send("user_get_profile", "profile_user_id", other.Id.ToString())["user_model"]["command_points"];

            // The player leads a clan.
            CreateClan("Night Owls", "We never sleep");

            // The sender of a chat message: the popup, then the profile.
            ChatWindow.Instance.OpenWindow();
            // The other player's message arrives asynchronously in the first chat parent; it is
            // waited for before tapping.
            Assert.True(PlayerLoop.RunUntil(() => ChatController.Instance.MessagesParent[0].GetComponentsInChildren<MessageContainer>().Any(m => m.UserID == other.Id), 10f));
            ChatController.Instance.MessagesParent[0].GetComponentsInChildren<MessageContainer>().First(m => m.UserID == other.Id).ButtonPress();
            ChatProfileProperties popup = ChatWindow.Instance.PlayerPropertiesObj;
            Assert.True(popup.SendInviteButton.activeSelf);
            popup.PlayerProfile();
            Wait();
            ProfileWindow profile = Interface.Instance.ProfileWindow.GetComponent<ProfileWindow>();
            Assert.True(profile.gameObject.activeSelf);
            Assert.Equal("Wanderer", profile.NameInput.text);
            // A newly registered player is at level 1.
            Assert.Equal("1 Level", profile.LevelLabel.text);
            Assert.Equal(points.ToString(), profile.CommandPoints.text);
            Assert.True(profile.InviteButton.activeSelf);

            // The invite from the profile reaches the other player, who accepts it.
            profile.PressInvite();
            Wait();
            // Single also checks that exactly one invite reached the other player.
            var invite = other.Send("clan_invite_get")["clan_invites"].AsArray().Single();
            Assert.Equal("Night Owls", (string)invite["clan_model"]["name"]);
            other.Send("clan_invite_accept", "clan_invite_id", invite["id"].ToString());

            // From the clan's member list: the profile shows the clan.
            Interface.Instance.OpenMyClan();
            Wait();
            ClanTopList.Instance.OnMemberSelect(ClanTopList.Instance.CardList.Cast<ClanCard>().First(c => c.PlayerName.text == "Wanderer"));
            ClanTopList.Instance.OpenProfile();
            Wait();
            Assert.Equal("Wanderer", profile.NameInput.text);
            Assert.Equal("Night Owls", profile.ClanName.text);
            // Once the other player is in the player's clan, the profile offers no invite.
            Assert.False(profile.InviteButton.activeSelf);
        }
    }
}
