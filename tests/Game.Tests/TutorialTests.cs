using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The first-session tutorial through the program as the start joins it: a fresh player taps what each step points at
    // (the back panel takes the tap, the tutorial finds what lies under it), from the first battle to the storyline.
    public class TutorialTests : CampaignRun
    {
        static TutorialEngine T => TutorialEngine.Instance;

        // The step shown and ready for a tap: its mask or its button is there.
        static void WaitFor(int step)
        {
            // All must hold together: the step, its back panel, its loaded request, and its mask
            // or button.
            Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == step && T.BackPanel.activeSelf && T.ReqestLoaded && (T.RectMask.gameObject.activeSelf || T.OneButtonContainer.gameObject.activeSelf), 20f), "step " + step);
        }

        // A tap on what the step points at (its mask, else its button); the next step follows.
        static void Tap(int step, int next = 0)
        {
            WaitFor(step);
            // The tap must come first: the back panel's click looks under where it fell.
            Input.Tap(T.RectMask.gameObject.activeSelf ? T.RectMask.position : T.OneButtonContainer.GetComponentInChildren<Button>().transform.position);
            T.BackPanel.GetComponent<Button>().onClick.Invoke();
            // With no next, nothing is awaited, since later actions decide what follows.
            if (next > 0)
                Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == next, 20f), "step " + next);
        }

        static void Place(int count)
        {
            for (int i = 0; i < count; i++)
                PlaceSquads(UnitPanel.Instance.CardsArray.Take(1).ToArray());
        }

        [Fact]
        public void ANewPlayerIsLedFromTheFirstBattleToTheStoryline()
        {
            // A swordsman's hire lasts a second.
            server = Host.Program.Start(data, s => Row(s, "conditions", 19)["time"] = 1);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            Time.timeScale = 5f;

            // The test battle at city 1: two squads placed, the start button, the ambush, the help; back in the capital.
            Tap(1, 2);
            Tap(2);
            // Step 2 takes a tap before and after the squads are placed.
            Place(2);
            Tap(2);
            Time.timeScale = 5f;
            Tap(3);
            Time.timeScale = 5f;
            // Step 4 with no battle is the return to the capital.
            Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == 4 && BattleController.Instance == null, 60f));

            // The barracks built and sped up, two swordsmen hired.
            Tap(4, 10);
            Tap(10, 20);
            Tap(20, 30);
            Tap(30, 40);
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(2) != null, 10f));
            // The barracks finish at once.
            CapitalMap.Instance.BarrackObject.GetComponentInChildren<SpeedUpButton>(true).Press(false);
            Tap(60, 70);
            Tap(70, 80);
            Tap(80);
            // The first hire is awaited before step 80's second tap.
            Assert.True(PlayerLoop.RunUntil(() => TutorialEngine.BarrackHireCounter == 1, 10f));
            Tap(80);
            Tap(91, 100);

            // City 1 captured: the army points, two squads, the reinforcement the fallen give.
            Tap(100, 110);
            Tap(110);
            // Step 110 shows a second text; the tap waits for it.
            Assert.True(PlayerLoop.RunUntil(() => T.TutorialText.Label.text == TextController.Instance.getText("Tutorial.Name.121"), 20f));
            Time.timeScale = 5f;
            Tap(110, 120);
            Tap(120, 130);
            Place(1);
            // Placing the first squad moves on to 140.
            Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == 140, 5f));
            Place(1);
            BattleInterface.Instance.StartBattle();
            Tap(150, 160);
            // Squads are placed until fewer than 20 army points remain.
            while (BattleController.Instance.ArmyPoints >= 20)
                Place(1);
            WaitFor(170);
            Assert.Equal(1, BalanceController.Instance.GetCityBalance(1).Captured);

            // A restart resumes at the step after the last one the server keeps.
            Interface.Instance.CloseVictoryWindow(false);
            Tap(170, 180);
            Restart();
            Time.timeScale = 5f;
            WaitFor(180);

            // The town hall upgraded, the academy built, a unit upgraded.
            Tap(180, 190);
            Tap(190, 200);
            Tap(200, 210);
            Tap(210, 220);
            // The upgrade must have started before it can be sped up.
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(1).UpgradeTime > 0, 10f));
            CapitalMap.Instance.CityHallObject.GetComponentInChildren<SpeedUpButton>(true).Press(false);
            Tap(240, 250);
            Tap(250, 260);
            Tap(260, 270);
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(9) != null, 10f));
            Tap(270, 300);
            Tap(300, 310);
            Tap(310, 320);
            Assert.True(PlayerLoop.RunUntil(() => Player.Instance.GetUnitLevel(1) == 2, 10f));

            // The end: the tutorial closes, the storyline begins.
            Tap(320);
            // Done only when the server holds 320 and the tutorial has closed.
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.MyTutorials.ContainsKey(320) && !TutorialEngine.InProgress, 10f));
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<StorylineController>() != null, 5f));
            Time.timeScale = 1f;
        }
        // After the first tutorial the additional ones, one after the other: the first shows with its hint for each step;
        // its task done it is sent as done; its reward, collected, is paid; the next one shows.
        [Fact]
        public void AdditionalTutorialsGuideCompleteAndPayTheirReward()
        {
            Login();
            AdditionalTutor tutor = AdditionalTutor.Instance.Get;
            Assert.True(PlayerLoop.RunUntil(() => tutor.TutorPanel.activeSelf, 10f));
            Assert.Equal(("Conquest", "Capture a city."), (tutor.TutorName.text, tutor.TutorDescription.text));
            GameObject[] hints = tutor.Chains[0].StepHints;
            // The first hint alone shows.
            Assert.Equal(new[] { true, false }, hints.Select(h => h.activeSelf));

            // City 1 tapped: the next hint; captured: the tutorial is done, its reward waits.
            City(1).OnPress();
            Assert.Equal(new[] { false, true }, hints.Select(h => h.activeSelf));
            Interface.Instance.CityCaptureWindow.GetComponent<CityCaptureWindow>().PressCapture();
            BattleLoaded();
            WinBattle();
            // Back to normal speed.
            Time.timeScale = 1f;
            Assert.True(PlayerLoop.RunUntil(() => tutor.RewardButton.activeSelf, 10f));
            // 1009 is the first additional tutorial.
            Assert.True(OnlineBuffer.Instance.IsCompleteTutorialStep(1009));
            Assert.False(hints[1].activeSelf);

            // The reward collected: 300 gold; the next tutorial shows.
            int gold = Player.Gold;
            tutor.RewardButton.GetComponent<Button>().onClick.Invoke();
            // The reward is paid after the server answers.
            Assert.True(PlayerLoop.RunUntil(() => Player.Gold == gold + 300, 10f));
            Assert.False(tutor.RewardButton.activeSelf);
            Assert.Equal("Builder", tutor.TutorName.text);
            Assert.True(tutor.Chains[1].StepHints[0].activeSelf);
        }
    }
}
