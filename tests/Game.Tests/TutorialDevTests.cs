using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TutorialDevTests : CampaignRun
    {
        static TutorialEngine T => TutorialEngine.Instance;

        static void WaitFor(int step)
        {
            bool ready = PlayerLoop.RunUntil(() => T.CurrentStepID == step && T.BackPanel.activeSelf && T.ReqestLoaded && (T.RectMask.gameObject.activeSelf || T.OneButtonContainer.gameObject.activeSelf), 20f);
            Show("at " + step);
            Assert.True(ready);
        }

        static void Tap(int step, int next = 0)
        {
            WaitFor(step);
            Input.Tap(T.RectMask.gameObject.activeSelf ? T.RectMask.position : T.OneButtonContainer.GetComponentInChildren<Button>().transform.position);
            var res = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(new UnityEngine.EventSystems.PointerEventData(null) { position = Input.mousePosition }, res);
            Console.WriteLine("hits " + Input.mousePosition + " " + string.Join(",", res.Select(r => r.gameObject.name + ":" + r.gameObject.tag)));
            T.BackPanel.GetComponent<Button>().onClick.Invoke();
            if (next > 0)
                Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == next, 20f));
        }

        static void Show(string what) => Console.WriteLine(what + ": step " + T.CurrentStepID + " back " + T.BackPanel.activeSelf + " mask " + T.RectMask.gameObject.activeSelf + " one " + T.OneButtonContainer.gameObject.activeSelf + " text " + T.TutorialText.Label.text + " battle " + (BattleController.Instance != null) + " inprog " + TutorialEngine.InProgress);

        [Fact]
        public void FromHundred()
        {
            server = Host.Program.Start(data);
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            foreach (int s in new[] { 1, 2, 3, 4, 10, 20, 30, 40, 50, 60, 70, 80, 90, 91 }) ServerController.Instance.AddTurorialChainStep(s);
            ServerController.Instance.StartTutorialChain();
            Assert.True(PlayerLoop.RunUntil(() => OnlineBuffer.Instance.MyTutorials.ContainsKey(91), 10f));
            Restart();
            Assert.True(PlayerLoop.RunUntil(LoggedIn, 30f));
            Tap(100, 110);
            Tap(110);
            Assert.True(PlayerLoop.RunUntil(() => BattleMap.Instance != null && BattleMap.Instance.MapLoaded && BattleController.Instance.EnemySquads.Count > 0, 30f));
            Assert.True(PlayerLoop.RunUntil(() => T.TutorialText.Label.text == TextController.Instance.getText("Tutorial.Name.121"), 5f));
            Tap(110, 120);
            Tap(120, 130);
            Show("130 pts " + BattleController.Instance.ArmyPoints);
            PlaceSquads(UnitPanel.Instance.CardsArray.Take(1).ToArray());
            Assert.True(PlayerLoop.RunUntil(() => T.CurrentStepID == 140, 5f));
            PlaceSquads(UnitPanel.Instance.CardsArray.Skip(1).Take(1).ToArray());
            PlayerLoop.RunUntil(() => false, 1f);
            Show("140 pts " + BattleController.Instance.ArmyPoints);
            BattleInterface.Instance.StartBattle();
            Time.timeScale = 5f;
            WaitFor(150);
            Time.timeScale = 1f;
            Tap(150, 160);
            Show("160 pts " + BattleController.Instance.ArmyPoints + " cards " + UnitPanel.Instance.CardsArray.Length);
            for (int i = 0; i < 3 && BattleController.Instance.ArmyPoints >= 20; i++)
                PlaceSquads(UnitPanel.Instance.CardsArray.Take(1).ToArray());
            Show("160 pts " + BattleController.Instance.ArmyPoints + " cards " + UnitPanel.Instance.CardsArray.Length);
            Time.timeScale = 5f;
            WaitFor(170);
            Time.timeScale = 1f;
            Tap(170, 180);
            Tap(180, 190);
            Tap(190, 200);
            Tap(200, 210);
            Tap(210, 220);
            WaitFor(220);
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(1).UpgradeTime > 0, 10f));
            CapitalMap.Instance.CityHallObject.GetComponentInChildren<SpeedUpButton>(true).Press(false);
            Tap(240, 250);
            Tap(250, 260);
            Tap(260, 270);
            Assert.True(PlayerLoop.RunUntil(() => CapitalController.Instance.GetBuilding(9) != null, 10f));
            Tap(270, 300);
            Tap(300, 310);
            Show("end");
        }
    }
}
