using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The clan jobs through the program as the start joins it, the other players made through the server's commands.
    public class ClanTests : ClanRun
    {
        static string[] Rows(System.Collections.Generic.List<ClanListUpdateGroup> groups)
        {
            // Hidden elements in the groups are not rows on screen, so only active ones count.
            return groups.SelectMany(g => g.ElementsList).Where(e => e.gameObject.activeSelf).Cast<ClanListElement>().Select(e => e.ClanName.text).ToArray();
        }

        [Fact]
        public void ThePlayerFindsViewsJoinsAndLeavesAClan()
        {
            StartGame();
            ClanLeader("Iron Wolves", 1);
            ClanLeader("Silver Owls", 2);

            // The clan window without a clan: the top list.
            Interface.Instance.OpenClanWindow();
            Wait();
            ClanWindow window = ClanWindow.Instance;
            // Sorted, since the test does not fix the order of the top list.
            Assert.Equal(new[] { "Iron Wolves", "Silver Owls" }, Rows(window.clanListWindow.ContentGroups).OrderBy(n => n).ToArray());

            // The search with the invitation type filter.
            window.OpenClanSearch();
            Wait();
            ClanSearchWindow search = ClanSearchWindow.Instance.Get;
            // Silver Owls was made with join type 2, so it is the only clan this filter finds.
            search.TypesList.PressMember((int)JoinType.Invitations);
            search.Search();
            Wait();
            Assert.Equal(new[] { "Silver Owls" }, Rows(search.ContentGroups));

            // The open clan's row, its popup, its view: the clan's members.
            search.TypesList.PressMember((int)JoinType.Open);
            search.Search();
            Wait();
            ClanListElement row = (ClanListElement)search.ContentGroups[0].ElementsList[0];
            row.ButtonPress();
            search.ClanViewButton.ViewClan();
            Wait();
            Assert.Equal("Iron Wolves", window.ClanName.text);
            // Only the leader is a member so far.
            Assert.Equal("1/15", window.MembersLabel.text);
            Assert.True(window.JoinButton.activeSelf);

            // Join: the player's clan, two members.
            window.Join();
            Wait();
            Assert.True(ClanController.Instance.ClanID > 0);
            Assert.Equal("My clan", MainPanel.Instance.WindowTitle.text);
            // The leader and the player.
            Assert.Equal(2, ClanController.Instance.GetMemberCount());
            Assert.Contains(ClanTopList.Instance.CardList, c => c.gameObject.activeSelf && ((ClanCard)c).PlayerName.text == Player._Name);

            // Leave: the dialog, then out of the clan.
            window.Leave();
            // Message window 9 holds the leave dialog.
            WarningWindow dialog = Interface.Instance.GetMessageWindow(9);
            Assert.True(dialog.gameObject.activeSelf);
            dialog.GetComponent<ClanLeaveDialog>().Leave();
            Wait();
            Assert.Equal(0, ClanController.Instance.ClanID);

            // Joining again so soon: the server keeps the leave cooldown.
            Interface.Instance.OpenClanWindow();
            Wait();
            window.clanListWindow.ContentGroups[0].ElementsList.Cast<ClanListElement>().First(e => e.ClanName.text == "Iron Wolves").ButtonPress();
            window.clanListWindow.ClanViewButton.JoinClan();
            Wait();
            // The clan id stays 0: the server refused the join.
            Assert.Equal(0, ClanController.Instance.ClanID);
        }
    
        static ClanCard Card(string name)
        {
            return ClanTopList.Instance.CardList.Cast<ClanCard>().First(c => c.gameObject.activeSelf && c.PlayerName.text == name);
        }

        [Fact]
        public void TheLeaderCreatesEditsAndRunsTheClan()
        {
            StartGame();
            int gold = Player.Gold;
            OtherPlayer[] askers = { new OtherPlayer(server), new OtherPlayer(server) };
            askers[0].Send("user_set_name", "name", "Asker One");
            askers[1].Send("user_set_name", "name", "Asker Two");

            // The editor from the clan window; a short name is refused before anything is sent.
            ClanEditor editor = CreateClan("Ab", "Our clan");
            // A two-letter name is refused by the editor, so the clan id stays 0.
            Assert.Equal("Too short", Interface.Instance.GetMessageWindow(1).MessageText.text);
            Assert.Equal(0, ClanController.Instance.ClanID);

            // Created: the price paid, the player leads it.
            editor.FinishNameInput("Red Foxes");
            editor.Create();
            Wait();
            Assert.True(ClanController.Instance.ClanID > 0);
            Assert.Equal(gold - (int)BalanceController.ClanCreatePrice, Player.Gold);
            Interface.Instance.OpenMyClan();
            Wait();
            Assert.Equal("Red Foxes", ClanWindow.Instance.ClanName.text);
            Assert.True(ClanWindow.Instance.EditButton.activeSelf);

            // Edited: by request, a new description, the last country of the selector.
            ClanWindow.Instance.Edit();
            editor.FinishDescInput("Strong and friendly");
            // One step on from the open join type is "By request". One step back from the first
            // country wraps to the last.
            editor.JoinTypeField.NextValue();
            editor.CountryField.PrevValue();
            int country = editor.CountryField.GetCurrentKey();
            // The country must differ from the current language, or the save would not show as a
            // change.
            Assert.NotEqual(MainController.CurrentLanguage, country);
            editor.Save();
            Wait();
            // The window the editor reopens asks for the clan alongside the edit: opened again, it shows the saved clan.
            Interface.Instance.CloseClanWindow();
            Interface.Instance.OpenMyClan();
            Wait();
            Assert.Equal("Strong and friendly", ClanWindow.Instance.DecriptionLabel.text);
            Assert.Equal("By request", ClanWindow.Instance.JoinTypeLabel.text);
            Assert.Equal(country, ClanController.Instance.CountryID);

            // Two players ask to join: their requests in the clan chat, one accepted, one declined.
            foreach (OtherPlayer asker in askers)
                asker.Send("clan_request_send", "target_clan_id", ClanController.Instance.ClanID.ToString(), "message", "Please take me to the clan");
            ChatWindow.Instance.OpenWindow();
            ChatController.Instance.SwitchToClanChat();
            Wait();
            RequestContainer[] requests = ChatController.Instance.RequestsParent.GetComponentsInChildren<RequestContainer>();
            Assert.Equal(2, requests.Length);
            requests.First(r => r.UserID == askers[0].Id).Accept();
            Wait();
            requests.First(r => r.UserID == askers[1].Id).Decline();
            Wait();
            // The leader and the accepted asker.
            Assert.Equal(2, ClanController.Instance.GetMemberCount());
            Assert.True(ClanController.Instance.HasMemberInClan(askers[0].Id));
            Assert.False(ClanController.Instance.HasMemberInClan(askers[1].Id));

            // The new member: selected in the list, promoted, demoted.
            Interface.Instance.OpenMyClan();
            Wait();
            ClanTopList list = ClanTopList.Instance;
            list.OnMemberSelect(Card("Asker One"));
            Assert.Equal(EditMode.Admin, list.AdminButtons.GetComponent<ClanAdminButtons>().GetEditMode());
            list.Promote();
            Wait();
            // A promotion raises the rank from 1 to 2; the demotion below brings it back.
            Assert.Equal(2, ClanController.Instance.getMemberWithID(askers[0].Id).Rank);
            list.OnMemberSelect(Card("Asker One"));
            list.Demote();
            Wait();
            Assert.Equal(1, ClanController.Instance.getMemberWithID(askers[0].Id).Rank);

            // The leader may not leave a clan that has members; kicked, the member is out.
            ClanWindow.Instance.Leave();
            Assert.Equal("The leader cannot leave a clan that has members", Interface.Instance.GetMessageWindow(1).MessageText.text);
            list.OnMemberSelect(Card("Asker One"));
            list.Kick();
            Wait();
            Assert.Equal(1, ClanController.Instance.GetMemberCount());
            // The kicked member's profile, asked for by the other player, has no clan.
            Assert.Empty(askers[1].Send("user_get_profile", "profile_user_id", askers[0].Id.ToString())["clan_model"].AsObject());
        }
    
        [Fact]
        public void TheInvitedPlayerAnswersInvitesAndAFullClanIsRefused()
        {
            // Two members fill a clan of level 1 (newer static data, which the game fetches).
            StartGame(s =>
            {
                // A version above the game's makes it fetch this data.
                s.StaticVersion = 2;
                // With two members allowed, the leader and the joiner fill the clan.
                s.Static["clan_level"][0]["members_count"] = 2;
            });
            ClanLeader("Full House", 1);
            // Clan 1 is Full House, the first clan this run creates.
            new OtherPlayer(server).Send("clan_join", "clan_id", "1");
            OtherPlayer[] inviters = { ClanLeader("Blue Jays", 2), ClanLeader("Green Frogs", 2) };
            foreach (OtherPlayer inviter in inviters)
                inviter.Send("clan_invite_send", "target_user_id", ServerController.UserID.ToString(), "message", "Join my clan");

            // The full clan's popup from the top list: its join is refused.
            Interface.Instance.OpenClanWindow();
            Wait();
            ClanListWindow top = ClanWindow.Instance.clanListWindow;
            top.ContentGroups[0].ElementsList.Cast<ClanListElement>().First(e => e.ClanName.text == "Full House").ButtonPress();
            top.ClanViewButton.JoinClan();
            Assert.Equal("The clan is full", Interface.Instance.GetMessageWindow(1).MessageText.text);
            Assert.Equal(0, ClanController.Instance.ClanID);

            // The invites in the clan chat: one declined, one accepted.
            ChatWindow.Instance.OpenWindow();
            ChatController.Instance.SwitchToClanChat();
            Wait();
            InviteContainer[] invites = ChatController.Instance.RequestsParent.GetComponentsInChildren<InviteContainer>();
            Assert.Equal(new[] { "Blue Jays", "Green Frogs" }, invites.Select(i => i.PlayerNameTxt.text).OrderBy(n => n).ToArray());
            invites.First(i => i.PlayerNameTxt.text == "Green Frogs").Decline();
            Wait();
            invites.First(i => i.PlayerNameTxt.text == "Blue Jays").Accept();
            Wait();
            Assert.Equal("Blue Jays", ClanController.Instance.ClanName);
            // The player and the Blue Jays leader.
            Assert.Equal(2, ClanController.Instance.GetMemberCount());
        }
    }
}
