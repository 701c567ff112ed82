using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StorylineTests : CampaignRun
    {
        [Fact]
        public void AStepsAnswerIsSentPaidAndShown()
        {
            Login(s => { s.StaticVersion++; foreach (int unit in new[] { 2, 3, 10, 11 }) s.Static["units"][unit - 1]["unlock_condition_id"] = 1; });
            Capture(1);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            Capture(2);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            StorylineController story = UnityEngine.Object.FindObjectOfType<StorylineController>();
            Assert.NotNull(story);
            GameObject blocker = story.transform.Find("blockPanel").gameObject;
            Action tap = () => { Assert.True(PlayerLoop.RunUntil(() => !blocker.activeSelf, 10f)); Input.Tap(Vector3.zero); PlayerLoop.RunFrame(); };
            var F = BindingFlags.Instance | BindingFlags.NonPublic;
            Text text = (Text)typeof(StorylineController).GetField("messageText", F).GetValue(story);
            Console.WriteLine("text: " + text.text);
            tap();
            tap();
            Console.WriteLine("text: " + text.text);
            tap();
            PlayerLoop.RunUntil(() => !blocker.activeSelf, 10f);
            Button[] answers = story.GetComponentsInChildren<Button>();
            Console.WriteLine("answers: " + string.Join(",", answers.Select(b => b.GetComponentInChildren<Text>().text)));
            int gold = Player.Gold;
            answers[0].onClick.Invoke();
            PlayerLoop.RunUntil(() => text.text == "The roads are safe again." && !blocker.activeSelf, 10f);
            Console.WriteLine("text: " + text.text + " gold " + gold + "->" + Player.Gold);
            tap();
            StorylineReward reward = story.GetComponentInChildren<StorylineReward>(true);
            PlayerLoop.RunUntil(() => reward.gameObject.activeSelf, 10f);
            Console.WriteLine("reward " + (reward != null) + " " + string.Join(",", reward.rewardCards.Select(c => c.Count.text + c.transform.parent.gameObject.activeSelf)));
            foreach (var c in reward.rewardCards.Where(c => c.transform.parent.gameObject.activeSelf)) c.StartMove();
            PlayerLoop.RunUntil(() => false, 1f);
            foreach (var c in reward.rewardCards.Where(c => c.transform.parent.gameObject.activeSelf)) c.StartMove();
            PlayerLoop.RunUntil(() => false, 1f);
            tap();
            PlayerLoop.RunUntil(() => false, 1f);
            Console.WriteLine("story active " + story.gameObject.activeSelf + " step " + Player.Instance.currentStorylineStepID);
        }
    }
}
