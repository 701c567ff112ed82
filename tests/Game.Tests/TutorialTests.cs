using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : CampaignRun
    {
        static TutorialEngine T => TutorialEngine.Instance;

        // The step shown, ready for a tap: its mask or its button is there.
        static void WaitFor(int step)
        {
            bool ready = PlayerLoop.RunUntil(() => T.CurrentStepID == step && T.BackPanel.activeSelf && T.ReqestLoaded && (T.RectMask.gameObject.activeSelf || T.OneButtonContainer.gameObject.activeSelf), 20f);
            Show("at " + step);
            Assert.True(ready);
        }

        // A tap on what the step points at (its mask's target, else its button), taken by the back panel; the next step follows.
        static void Tap(int step, int next = 0)
        {
            WaitFor(step);
            Input.Tap(T.RectMask.gameObject.activeSelf ? T.RectMask.position : T.OneButtonContainer.GetComponentInChildren<Button>().transform.position);
            T.BackPanel.GetComponent<Button>().onClick.Invoke();
            if (next > 0)
                Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == next, 20f));
        }

        static void Show(string what) => Console.WriteLine(what + ": step " + T.CurrentStepID + " back " + T.BackPanel.activeSelf + " mask " + T.RectMask.gameObject.activeSelf + " one " + T.OneButtonContainer.gameObject.activeSelf + " text " + T.TutorialText.Label.text + " battle " + (BattleController.Instance != null));

        [Fact]
        public void ANewPlayerIsLedFromTheFirstBattleToTheStoryline()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            Tap(1, 2);
            Tap(2);
            PlaceSquads(UnitPanel.Instance.CardsArray.Take(1).ToArray());
            PlaceSquads(UnitPanel.Instance.CardsArray.Take(1).ToArray());
            Tap(2);
            Time.timeScale = 5f;
            Tap(3);
            Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == 4 && BattleController.Instance == null, 60f));
            Time.timeScale = 1f;
            Tap(4, 10);
            Tap(10, 20);
            Tap(20, 30);
            Tap(30, 40);
            WaitFor(40);
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(2) != null, 10f));
            CapitalMap.Instance.BarrackObject.GetComponentInChildren<SpeedUpButton>().Press(false);
            Tap(60, 70);
            Tap(70, 80);
            Show("end");
        }
    }
}
