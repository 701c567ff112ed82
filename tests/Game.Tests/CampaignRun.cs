using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A program run for the campaign's jobs: the start past the tutorial; squads hired in the barracks and cities
    // captured as the player does it (the city tapped, the capture window, the island's last city confirmed, the battle).
    public abstract class CampaignRun : ProgramRun
    {
        protected void Login(Action<GameServer.Server> setup = null)
        {
            // A null setup serves the data unchanged.
            server = Host.Program.Start(data, setup);
            ToCapital();
        }

        // A served island 1 of city 1 alone, island 2 open once it is captured.
        protected static void OneCityIsland(GameServer.Server s)
        {
            // The bump makes the game take the trimmed islands over its own copy.
            s.StaticVersion++;
            // Keeps the first city and drops the next three; an island of fewer than four cities
            // throws here.
            s.Static["islands"][0]["cities"].AsArray().RemoveRange(1, 3);
            // Island 2 and its first city both wait on city 1.
            s.Static["islands"][1]["condition_city_id"] = 1;
            s.Static["islands"][1]["cities"][0]["condition_city_id"] = 1;
        }

        protected static JsonNode Row(GameServer.Server s, string table, int id) => s.Static[table].AsArray().First(c => (int)c["id"] == id);

        // Squads of a unit hired in its barracks (the unit's card, its hire button once a squad), ready when their timers end.
        protected static void Hire(int unitId, int count)
        {
            // Counted first, so units already hired do not satisfy the wait below.
            int hired = Player.UserUnits.Values.Count(u => u.unitID == unitId && u.unitIsHired);
            Interface.Instance.OpenSwordersWindow();
            BarrackWindow.Instance.barrackCards.First(c => c.ID == unitId).PressCard();
            for (int i = 0; i < count; i++)
            {
                int gold = Player.Gold;
                BarrackWindow.Instance.RightCard.PressHire();
                // Each press waits for its gold to drop, so the server has answered before the
                // next press.
                Assert.True(PlayerLoop.RunUntil(() => Player.Gold < gold, 10f));
            }
            // Up to 20 seconds for the hire timers to end.
            Assert.True(PlayerLoop.RunUntil(() => Player.UserUnits.Values.Count(u => u.unitID == unitId && u.unitIsHired) == hired + count, 20f));
            Interface.Instance.CloseBarackWindow();
        }

        // The open city captured with the army there is: the capture window's button (the island's last city confirmed),
        // the battle won; the victory window shows.
        protected static void Capture(int id)
        {
            City(id).OnPress();
            Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>().PressCapture();
            WarningWindow confirm = Interface.Instance.GetMessageWindow(MsgType.DIALOG_WITH_NO);
            // The confirm dialog shows only for the island's last city.
            Assert.Equal(BalanceController.Instance.GetLastIslandCity() == id, confirm.gameObject.activeSelf);
            if (confirm.gameObject.activeSelf)
                confirm.GetComponent<CaptureConfirmDialog>().Confirm();
            BattleLoaded();
            WinBattle();
            Assert.True(PlayerLoop.RunUntil(() => BalanceController.Instance.GetCityBalance(id).Captured == 1, 10f));
            // Set back to normal speed, so later waits run in real time.
            Time.timeScale = 1f;
        }
    }
}
