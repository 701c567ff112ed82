using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests.Rules
{
    // The additional tutorials (static ids >= 1009): the server's tutorial list opens them, the windows move their steps.
    // The step awaited is the one whose hint is shown.
    public class TutorialChainTests : IDisposable
    {
        /// <summary>
        /// Disposed after each test, so every test starts from an empty scene.
        /// </summary>
        readonly RuleScene scene = new RuleScene();
        readonly AdditionalTutor tutor = RuleScene.Add<AdditionalTutor>();

        public TutorialChainTests()
        {
            // Tutorial 1011 waits for 1010 through condition_step_id, so only 1010 opens while the
            // server lists nothing as done.
            RuleScene.LoadStatic("'tutorial':[{'id':1010,'reward_gold':100},{'id':1011,'condition_step_id':1010,'reward_gems':5}]");
            // Chain 0 hires on city 0 and chain 1 captures city 1; the last check of the first
            // test relies on city 1.
            tutor.Chains = new[] { Chain(1010, AdditionalTutor.HIRE, 0), Chain(1011, AdditionalTutor.CAPTURE, 1) };
        }

        public void Dispose()
        {
            scene.Dispose();
        }

        static AdditionalTutor.Chain Chain(int id, string name, int city)
        {
            // Four hints, one for each of steps 1 to 4.
            GameObject[] hints = { new GameObject(), new GameObject(), new GameObject(), new GameObject() };
            return new AdditionalTutor.Chain { TutorialID = id, Name = name, TargetID = city, StepHints = hints };
        }

        /// <summary>
        /// Returns the awaited step, 1-based, or 0 when no hint shows; at most one hint may be
        /// active.
        /// </summary>
        int Step(int chain)
        {
            GameObject[] hints = tutor.Chains[chain].StepHints;
            int shown = Array.FindIndex(hints, hint => hint.activeSelf);
            Assert.Equal(shown < 0 ? 0 : 1, Array.FindAll(hints, hint => hint.activeSelf).Length);
            return shown + 1;
        }

        static void Steps(string tutorials)
        {
            // The server's tutorial list; an empty string gives an empty list, with nothing done.
            OnlineBuffer.Instance.ParseMyTutorials(JSONNode.Parse(RuleScene.J("[" + tutorials + "]")));
        }

        // ACTION of the awaited step moves to the next (other steps and other chains do nothing), CANCEL of the awaited
        // step, or CANCEL without a step, starts the chain again, END finishes it; once the server lists it as done the
        // reward button shows and the tutorial that waited for it opens (a capture one lets only its city be attacked).
        [Fact]
        public void Steps_move_on_restart_and_finish()
        {
            Steps("");
            Assert.True(tutor.isStarted && tutor.TutorPanel.activeSelf);
            Assert.Equal(1, Step(0));
            AdditionalTutor hire = AdditionalTutor.Instance.Get;
            hire.TutorailStep(AdditionalTutor.HIRE, 1, AdditionalTutor.CHECK_TYPE.ACTION);
            // Step 2 is awaited now, so this repeat of step 1 and the other chain's action leave
            // it there.
            hire.TutorailStep(AdditionalTutor.HIRE, 1, AdditionalTutor.CHECK_TYPE.ACTION);
            hire.TutorailStep(AdditionalTutor.UPGRADE_UNIT, 2, AdditionalTutor.CHECK_TYPE.ACTION);
            Assert.Equal(2, Step(0));
            hire.TutorailStep(AdditionalTutor.HIRE, 2, AdditionalTutor.CHECK_TYPE.ACTION);
            // Step 4 is not the awaited one (3), so its CANCEL does nothing.
            hire.TutorailStep(AdditionalTutor.HIRE, 4, AdditionalTutor.CHECK_TYPE.CANCEL);
            Assert.Equal(3, Step(0));
            hire.TutorailStep(AdditionalTutor.HIRE, 3, AdditionalTutor.CHECK_TYPE.CANCEL);
            Assert.Equal(1, Step(0));
            hire.TutorailStep(AdditionalTutor.HIRE, 1, AdditionalTutor.CHECK_TYPE.ACTION);
            // The overload without a step cancels whatever step is awaited.
            hire.TutorailStep(AdditionalTutor.HIRE, AdditionalTutor.CHECK_TYPE.CANCEL);
            Assert.Equal(1, Step(0));

            // CHECK_END alone does not finish the chain.
            hire.TutorailStep(AdditionalTutor.HIRE, 0, AdditionalTutor.CHECK_TYPE.CHECK_END);
            Assert.True(tutor.isStarted);
            hire.TutorailStep(AdditionalTutor.HIRE, 0, AdditionalTutor.CHECK_TYPE.END);
            Assert.False(tutor.isStarted || tutor.TutorPanel.activeSelf);
            Assert.Equal(0, Step(0));
            // An ended chain is not started again by a list that still lacks it.
            Steps("");
            Assert.False(tutor.isStarted);

            // 1010 is done but not rewarded: the reward button shows, and 1011, its condition met,
            // starts at step 1.
            Steps("{'id':77,'tutorial_step_id':1010,'is_rewarded':0}");
            Assert.True(tutor.RewardButton.activeSelf && tutor.isStarted);
            Assert.Equal(1, Step(1));
            Assert.True(tutor.CheckCurCityID(1) && !tutor.CheckCurCityID(2));
        }

        // The first-session tutorial's last step is kept on the device (a step beyond the server's skips the
        // tutorial at login); none kept reads -1.
        [Fact]
        public void TutorialFixer_keeps_the_last_step_over_a_restart()
        {
            Assert.Equal(-1, TutorialFixer.LastClientStep);
            TutorialFixer.SaveStep(130);
            // The restart; the saved step must come back from the device.
            PlayerLoop.Reset();
            Assert.Equal(130, TutorialFixer.LastClientStep);
        }
    }
}
