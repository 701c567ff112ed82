using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The storyline through the program as the start joins it: a step shown at an island's checkpoint (island 1 is city
    // 1 alone here), its answers, the answer sent, its reward shown and paid, the next step made the current one.
    public class StorylineTests : CampaignRun
    {
        /// <summary>
        /// Set once the controller appears; the helpers read it.
        /// </summary>
        static StorylineController story;

        /// <summary>
        /// Private fields by name; GetField returns null for a renamed field, and GetValue then
        /// throws.
        /// </summary>
        static T Field<T>(string name) => (T)typeof(StorylineController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(story);

        // The storyline takes taps: its blocker is gone.
        static void Ready()
        {
            GameObject blocker = story.transform.Find("blockPanel").gameObject;
            Assert.True(PlayerLoop.RunUntil(() => !blocker.activeSelf, 10f));
        }

        static void Tap()
        {
            Ready();
            Input.Tap(Vector3.zero);
            // One frame, so the tap is read.
            PlayerLoop.RunFrame();
        }

        [Fact]
        public void AnAnswerIsSentItsRewardShownAndPaidAndTheNextStepFollows()
        {
            // With island 1 holding city 1 alone, one capture finishes it.
            Login(OneCityIsland);
            Capture(1);
            Interface.Instance.VictoryWindow.GetComponent<VictoryWindow>().Close();
            ((NextIslandMessage)Interface.Instance.GetMessageWindow(2)).Go();

            // Island 2's checkpoint: step 3's text, then its two answers.
            Assert.True(PlayerLoop.RunUntil(() => (story = Object.FindObjectOfType<StorylineController>()) != null, 10f));
            Text text = Field<Text>("messageText");
            Assert.Equal("A new island lies ahead. How do we land?", text.text);
            Tap();
            // The answers come after the text's tap, once the blocker is gone again.
            Ready();
            Button[] answers = Field<GameObject>("buttonsContent").GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Land at dawn", "Land at night" }, answers.Select(b => b.GetComponentInChildren<Text>().text));

            // The second answer: its text; its reward (200 gold, 100 provision) paid.
            int gold = Player.Gold, provision = Player.Provision;
            answers[1].onClick.Invoke();
            Assert.True(PlayerLoop.RunUntil(() => text.text == "The landing surprises the enemy.", 10f));
            // Paid when the answer is sent, before any card shows.
            Assert.Equal((gold + 200, provision + 100), (Player.Gold, Player.Provision));

            // A tap: the adviser leaves, the reward's cards show one after the other (each card's animation ends).
            Tap();
            StorylineReward reward = story.GetComponentInChildren<StorylineReward>(true);
            Assert.True(PlayerLoop.RunUntil(() => reward.gameObject.activeSelf, 10f));
            for (int i = 0; i < 2; i++)
            {
                Assert.True(reward.rewardCards[i].transform.parent.gameObject.activeSelf);
                reward.rewardCards[i].StartMove();
                // Runs half a second of frames whatever happens, so the card's move ends.
                PlayerLoop.RunUntil(() => false, 0.5f);
            }
            Assert.Equal(new[] { "200", "100" }, reward.rewardCards.Take(2).Select(c => c.Count.text));
            // Two reward types use two of the cards.
            Assert.False(reward.rewardCards[2].transform.parent.gameObject.activeSelf);

            // A last tap closes it; the answer opened step 4.
            Tap();
            Assert.True(PlayerLoop.RunUntil(() => !story.gameObject.activeSelf, 5f));
            Assert.Equal(3, Player.Instance.currentStorylineStepID);
        }
    }
}
