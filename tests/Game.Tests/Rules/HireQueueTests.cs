using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests.Rules
{
    // The barracks' hire queues as ArmyTimerController keeps them from the player's units; what it asks of the
    // server is read from ServerController's command flags (nothing is sent: the address is a closed port).
    public class HireQueueTests : IDisposable
    {
        /// <summary>
        /// The server time the timers count from. PingOk sets it, and later pings move it on.
        /// </summary>
        const int Now = 1000000;
        readonly RuleScene scene = new RuleScene();
        /// <summary>
        /// Initializers run in textual order, so the scene exists before ArmyTimerController is
        /// added.
        /// </summary>
        readonly ArmyTimerController timers = RuleScene.Add<ArmyTimerController>();

        public HireQueueTests()
        {
            // Cards are made from this prefab. The cancel test calls removeItem on its
            // BarrackCardTimer.
            timers.TimerCardPrefab = new GameObject("TimerCard");
            timers.TimerCardPrefab.AddComponent<BarrackCardTimer>();
            ServerController.Instance.PingOk("{\"timestamp\":" + Now + "}");
        }

        public void Dispose()
        {
            scene.Dispose();
        }

        static string Units(string units)
        {
            return RuleScene.J("{'status':'ok','units':[" + units + "]}");
        }

        static string Unit(int id, int unitID, int end)
        {
            // An end of 0 marks a built unit, which gets no card. Any later end means the unit is
            // still in hire.
            return "{'id':" + id + ",'unit_id':" + unitID + ",'is_built':" + (end > 0 ? 0 : 1) + ",'building_timestamp':" + end + "}";
        }

        // The server's answer: its units as the handler parses them along with the user_model (left out here), then the handler.
        static void Answer(string units, Action<string> handler)
        {
            OnlineBuffer.Instance.ParseUserUnits(JSONNode.Parse(Units(units))["units"]);
            handler(Units(units));
        }

        static bool Sent(string command)
        {
            // A command's flag stays set from sending until its answer clears it.
            return !ServerController.Instance.IsCommandReady(command);
        }

        // Units 1-8 hire in the barracks (queue 1), 9-16 in queue 2: the unit that ends first is the one in hire,
        // the queue lasts until its last unit ends, the hire bar's full time is never below the time left. Once the unit's end has passed, unit_create_finish is sent, again
        // only after 5 s without an answer; the answer's units move the queue on.
        [Fact]
        public void The_first_unit_of_a_queue_is_in_hire_and_its_end_is_sent()
        {
            // Queue 1 holds units 12 (ends at +40) and 11 (+100). Unit 14 is built, so it has no
            // card. Queue 2 holds unit 13 (+300).
            OnlineBuffer.Instance.ParseUserUnits(JSONNode.Parse(Units(Unit(11, 1, Now + 100) + "," + Unit(12, 2, Now + 40) + "," +
                Unit(13, 9, Now + 300) + "," + Unit(14, 3, 0)))["units"]);
            OnlineBuffer.OnUnitsLoaded();

            Assert.Equal(new[] { 2, 1, 0 }, new[] { timers.CardWaitContainer[1].childCount, timers.CardWaitContainer[2].childCount, timers.CardWaitContainer[3].childCount });
            Assert.Equal(2, ArmyTimerController.LastHireUnit1);
            Assert.InRange(ArmyTimerController.FirstTimer1, 39, 40);
            Assert.InRange(ArmyTimerController.FirstCreateTime1, ArmyTimerController.FirstTimer1, 40);
            Assert.InRange(ArmyTimerController.Unit1Timer, 99, 100);
            Assert.Equal(9, ArmyTimerController.LastHireUnit2);
            Assert.InRange(ArmyTimerController.Unit2Timer, 299, 300);
            Assert.Equal(new[] { 0, 0 }, new[] { ArmyTimerController.LastHireUnit3, ArmyTimerController.Unit3Timer });
            Assert.False(Sent("unit_create_finish"));

            ServerController.Instance.PingOk("{\"timestamp\":" + (Now + 41) + "}");
            timers.UpdateTimes();
            Assert.True(Sent("unit_create_finish"));
            // Clears the flag as if the answer were lost. At the same time, the command is not
            // sent again.
            ServerController.Instance.SetCommandFlag("unit_create_finish", false);
            timers.UpdateTimes();
            Assert.False(Sent("unit_create_finish"));
            // Six seconds after the first send, more than 5 s, so the command goes out again.
            ServerController.Instance.PingOk("{\"timestamp\":" + (Now + 47) + "}");
            timers.UpdateTimes();
            Assert.True(Sent("unit_create_finish"));

            // Unit 12 is built, so unit 11 is now in hire: 100 - 47 = 53 s left.
            Answer(Unit(11, 1, Now + 100) + "," + Unit(12, 2, 0) + "," + Unit(13, 9, Now + 300), ServerController.Instance.endHireOK);
            Assert.False(Sent("unit_create_finish"));
            Assert.Equal(1, timers.CardWaitContainer[1].childCount);
            Assert.Equal(1, ArmyTimerController.LastHireUnit1);
            Assert.InRange(ArmyTimerController.FirstTimer1, 52, 53);
        }

        // The cancel mark of the card in hire sends unit_create_cancel; the answer without the unit empties its queue.
        [Fact]
        public void Cancelling_the_unit_in_hire_empties_its_queue()
        {
            OnlineBuffer.Instance.ParseUserUnits(JSONNode.Parse(Units(Unit(11, 1, Now + 100) + "," + Unit(13, 9, Now + 300)))["units"]);
            ServerController.OnUnitHireStart(11);

            timers.CardWaitContainer[1].GetChild(0).GetComponent<BarrackCardTimer>().removeItem();
            Assert.True(Sent("unit_create_cancel"));

            // Unit 11 is gone, so queue 1 empties with its timers at zero. Queue 2 is left as it
            // was.
            Answer(Unit(13, 9, Now + 300), ServerController.Instance.stopHireOK);
            Assert.False(Sent("unit_create_cancel"));
            Assert.Equal(0, timers.CardWaitContainer[1].childCount);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { ArmyTimerController.LastHireUnit1, ArmyTimerController.Unit1Timer, ArmyTimerController.FirstTimer1 });
            Assert.Equal(9, ArmyTimerController.LastHireUnit2);
        }
    }
}
