using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IslandTests : CampaignRun
    {
        [Fact]
        public void TheNextIslandOpensWhenEveryCityIsCaptured()
        {
            Login(s => { s.StaticVersion++; foreach (int unit in new[] { 2, 3, 4, 10, 11, 12 }) s.Static["units"][unit - 1]["unlock_condition_id"] = 1; });
            foreach (int city in new[] { 1, 2, 3, 4 })
            {
                Capture(city);
                Console.WriteLine("captured " + city + " units " + Player.UserUnits.Count);
                Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            }
            Assert.True(MainPanel.Instance.NextIslandButton.activeSelf);
            Interface.Instance.GetMessageWindow(2).GetComponent<NextIslandMessage>().Go();
            Assert.True(PlayerLoop.RunUntil(() => MapController.Instance.IslandID == 2, 10f));
        }
    }
}
