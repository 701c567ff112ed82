using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A program run for the clan, clan war, chat and profile jobs: the start past the tutorial, the wait for the server's
    // answers, the player's own clan made in the clan editor.
    public abstract class ClanRun : ProgramRun
    {
        protected void StartGame(Action<GameServer.Server> setup = null)
        {
            server = Host.Program.Start(data, setup);
            // Login may take up to 30 seconds. The tutorial would otherwise hold the windows the
            // tests open.
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            TutorialEngine.Instance.Skip();
        }

        // Another player who leads a new clan (join type 1 open, 2 by request, 3 closed).
        protected OtherPlayer ClanLeader(string name, int joinType)
        {
            OtherPlayer leader = new OtherPlayer(server);
            leader.Send("user_set_name", "name", name + " leader");
            // A minimum level of 0 lets a new player join. The server takes every value as a
            // string.
            leader.Send("clan_create", "name", name, "description", "The " + name, "join_type", joinType.ToString(), "join_min_level", "0", "country_id", "2");
            return leader;
        }

        protected static ClanEditor CreateClan(string name, string description)
        {
            Interface.Instance.OpenClanWindow();
            ClanWindow.Instance.OpenClanEditor();
            ClanEditor editor = Interface.Instance.ClanEditWindow.GetComponent<ClanEditor>();
            editor.FinishNameInput(name);
            editor.FinishDescInput(description);
            editor.Create();
            // The server's answer to the create arrives before the editor is checked.
            Wait();
            return editor;
        }
    }
}
