using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests.Rules
{
    // Clan ranks and rights, and the clan war tables, from the server's answers parsed as the game does.
    public class ClanRulesTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the scene's controllers exist
        /// before ClanController is added and static data loads.
        /// </summary>
        readonly RuleScene scene = new RuleScene();

        public ClanRulesTests()
        {
            RuleScene.Add<ClanController>();
            RuleScene.Add<ClanWarController>();
            // One co-leader is allowed at clan level 1; member 4 already holds that place, so the
            // leader may not promote elder 3.
            RuleScene.LoadStatic("'clan_level':[{'id':1,'coleader_count':1}]");
            // User 1 is the player; its own member entry's role becomes
            // ClanController.CurrentRank.
            ServerController.UserID = 1;
        }

        public void Dispose()
        {
            scene.Dispose();
        }

        // role: 1 member, 2 elder, 3 co-leader, 4 leader.
        static string Member(int clan, int id, int role, int glory)
        {
            return "{'member_model':{'id':" + id + ",'user_id':" + id + ",'clan_id':" + clan + ",'role':" + role + "},'user_model':{'id':" + id + ",'trophies':" + glory + "}}";
        }

        static string Clan(int id, string members)
        {
            return "{'id':" + id + ",'level':1,'members':[" + members + "]}";
        }

        static JSONNode Node(string json)
        {
            return JSONNode.Parse(RuleScene.J(json));
        }

        // The member window's buttons: an elder may kick and promote members only (the elder panel); a leader may kick
        // and demote anyone below him (the admin panel), may make no more co-leaders than the clan level's count, and may
        // not leave a clan that has other members; nobody acts on an equal or higher rank.
        [Fact]
        public void Ranks_decide_who_may_kick_promote_and_demote()
        {
            // Users 2 (member), 3 (elder) and 4 (co-leader) appear in both clan answers; only the
            // player's role changes.
            string others = Member(50, 2, 1, 0) + "," + Member(50, 3, 2, 0) + "," + Member(50, 4, 3, 0);
            OnlineBuffer.Instance.ParseMyClan(Node(Clan(50, Member(50, 1, 2, 0) + "," + others)));
            ClanController clans = ClanController.Instance;
            PlayerLoop.RunFrame();
            ClanMember member = clans.getMemberWithID(2), elder = clans.getMemberWithID(3), coLeader = clans.getMemberWithID(4);
            string result;

            Assert.Equal(2, ClanController.CurrentRank);
            Assert.True(clans.CanUpDown(member, out result) && clans.CanKick(member, out result));
            Assert.False(clans.CanKick(elder, out result));
            Assert.Equal("msg.clan.7", result);
            Assert.False(clans.CanUpDown(elder, out result) || clans.CanDemote(elder, out result));
            Assert.True(clans.CanPromote(member, out result));

            // The same clan, now with the player as leader (role 4). OnClanUpdate makes the
            // controller take the new answer.
            OnlineBuffer.Instance.ParseMyClan(Node(Clan(50, Member(50, 1, 4, 0) + "," + others)));
            ServerController.OnClanUpdate();
            Assert.Equal(4, ClanController.CurrentRank);
            Assert.False(clans.CanUpDown(coLeader, out result));
            Assert.True(clans.CanDemote(coLeader, out result) && clans.CanKick(coLeader, out result));
            Assert.False(clans.CanPromote(elder, out result));
            Assert.Equal("msg.clan.6", result);
            // The leader may not leave, because three other members remain.
            Assert.False(clans.CanLeaveClan(clans.CurrentClan, out result));
            Assert.Equal("msg.clan.8", result);
        }

        // The clan war members table: most wins, then fewest losses, then most glory, over both clans, wins and
        // losses counted from the war's fights.
        [Fact]
        public void Clan_war_members_rank_by_wins_losses_and_glory()
        {
            OnlineBuffer.Instance.ParseMyClan(Node(Clan(50, Member(50, 1, 4, 100))));
            string mine = Member(50, 1, 4, 100) + "," + Member(50, 2, 1, 300) + "," + Member(50, 5, 1, 10);
            string theirs = Member(60, 3, 4, 200) + "," + Member(60, 4, 1, 50) + "," + Member(60, 6, 1, 400);
            // User 1 wins fight 1 and defends fight 3 (2 wins). User 4 wins fight 2 (1 win). Users
            // 6 and 5 have no fights, so glory orders them (400, 10). User 2 has 1 loss and user 3
            // has 2, giving 1, 4, 6, 5, 2, 3.
            ServerController.Instance.ClanWarFightListOk(RuleScene.J("{'clan_1_model':" + Clan(50, mine) + ",'clan_2_model':" + Clan(60, theirs) +
                ",'clan_war_fights':[{'id':1,'attacker_user_id':1,'defender_user_id':3,'is_win':1},{'id':2,'attacker_user_id':4,'defender_user_id':2,'is_win':1}," +
                "{'id':3,'attacker_user_id':3,'defender_user_id':1,'is_win':0}]}"));
            PlayerLoop.RunFrame();
            ClanWarController.Instance.FillEnemyList();
            ServerController.OnClanWarUpdate();

            int[] order = new int[ClanWarController.Instance.GetMemberCount()];
            for (int i = 0; i < order.Length; i++)
                order[i] = ClanWarController.Instance.getMember(i).PlayerID;
            Assert.Equal(new[] { 1, 4, 6, 5, 2, 3 }, order);
        }

        // The clan war list: by place, 1 first, clans without a place last by glory.
        [Fact]
        public void Clan_war_list_ranks_by_place_then_glory()
        {
            // Place 1 (72) comes before place 2 (70). Place 0 means no place, so 71 (900 glory)
            // comes before 73 (50). Clan 72 sends no glory.
            ServerController.Instance.ClanWarListOk(RuleScene.J("{'clan_wars_match':[],'clan_wars_list':[{'clan_id':70,'place':2,'clan_glory':10}," +
                "{'clan_id':71,'place':0,'clan_glory':900},{'clan_id':72,'place':1},{'clan_id':73,'place':0,'clan_glory':50}]}"));

            int[] order = new int[4];
            for (int i = 0; i < order.Length; i++)
                order[i] = ClanWarController.Instance.GetClanAtIndex(i).ClanID;
            Assert.Equal(new[] { 72, 70, 71, 73 }, order);
        }
    }
}
