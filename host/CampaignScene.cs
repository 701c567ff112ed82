// The campaign's parts as the main scene holds them: the event system, the capture dialog, the location lists, the
// storyline's panels, answer buttons and reward cards, the tutorial's panels and steps.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class CampaignScene
    {
        const int LocationItems = 4, StoryAnswers = 2, StoryRewards = 5;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Build(GameObject root)
        {
            Interface ui = root.GetComponentInChildren<Interface>();
            root.GetComponent<StaticContent>().MainEventSystem.AddComponent<EventSystem>();
            // Message 3 (a dialog with no) asks to confirm the capture of an island's last city.
            ui.GetMessageWindow(MsgType.DIALOG_WITH_NO).gameObject.AddComponent<CaptureConfirmDialog>();

            // The location window's two lists of city cards.
            LocationWindow location = ui.LocationWindow.GetComponent<LocationWindow>();
            foreach (LocationList list in new[] { location.leftList, location.rightList })
            {
                list.listItems = new LocationItem[LocationItems];
                for (int i = 0; i < LocationItems; i++)
                    list.listItems[i] = Child(list.gameObject, "City" + i, typeof(Image), typeof(Button), typeof(LocationItem)).GetComponent<LocationItem>();
            }

            // The storyline: its text and answer panels are images (their fill shows them); an answer button holds each
            // answer's text; each reward card has a holder of its own; the panels fill in half a second; the storyline shows when
            // it starts.
            StorylineController story = root.GetComponentInChildren<StorylineController>();
            typeof(StorylineController).GetField("AnimSpeed", Flags).SetValue(story, 2f);
            Field<GameObject>(story, "messageContent").AddComponent<Image>().fillAmount = 0f;
            GameObject buttons = Field<GameObject>(story, "buttonsContent");
            buttons.AddComponent<Image>().fillAmount = 0f;
            buttons.SetActive(false);
            Text[] answers = new Text[StoryAnswers];
            for (int i = 0; i < StoryAnswers; i++)
            {
                GameObject button = Child(buttons, "Answer" + i, typeof(Image), typeof(Button));
                int answer = i;
                button.GetComponent<Button>().onClick.AddListener(() => story.ButtonAnswer(answer));
                answers[i] = Child(button, "Text", typeof(Text)).GetComponent<Text>();
            }
            typeof(StorylineController).GetField("buttonText", Flags).SetValue(story, answers);
            StorylineReward reward = Field<StorylineReward>(story, "rewardContent");
            reward.rewardCards = new StorylineRewardCard[StoryRewards];
            for (int i = 0; i < StoryRewards; i++)
            {
                GameObject holder = Child(reward.gameObject, "Card" + i);
                reward.rewardCards[i] = Child(holder, "Card", typeof(Animator), typeof(StorylineRewardCard)).GetComponent<StorylineRewardCard>();
                holder.SetActive(false);
            }
            reward.gameObject.SetActive(false);
            story.gameObject.SetActive(false);

            Tutorial(root, ui);
            AdditionalTutorials(root);
        }

        // The additional tutorials, one after the other once the first is done (their static order): capture city 1, build
        // a house, hire unit 1, the town hall at level 2, a building in city 1, unit 1 at level 2; a hint for each step of
        // a chain; the reward button collects.
        static readonly (string name, int target, int building, int value, int steps)[] Chains =
        {
            (AdditionalTutor.CAPTURE, 1, 0, 0, 2), (AdditionalTutor.BUILD_CAPITAL, 0, 3, 1, 3), (AdditionalTutor.HIRE, 1, 2, 0, 4),
            (AdditionalTutor.UPGRADE_CAPITAL, 0, 1, 2, 3), (AdditionalTutor.BUILD_IN, 1, 0, 1, 3), (AdditionalTutor.UPGRADE_UNIT, 1, 9, 2, 3),
        };

        static void AdditionalTutorials(GameObject root)
        {
            AdditionalTutor tutor = root.GetComponentInChildren<AdditionalTutor>();
            tutor.Chains = new AdditionalTutor.Chain[Chains.Length];
            for (int i = 0; i < Chains.Length; i++)
            {
                var c = Chains[i];
                AdditionalTutor.Chain chain = tutor.Chains[i] = new AdditionalTutor.Chain { TutorialID = 1009 + i, Name = c.name, TargetID = c.target, BuildingID = c.building, TargetValue = c.value };
                chain.StepHints = new GameObject[c.steps];
                for (int step = 0; step < c.steps; step++)
                    (chain.StepHints[step] = Child(tutor.TutorPanel, c.name + "Hint" + (step + 1))).SetActive(false);
            }
            tutor.RewardButton.AddComponent<Image>();
            tutor.RewardButton.AddComponent<Button>().onClick.AddListener(tutor.CollectReward);
            tutor.TutorPanel.SetActive(false);
        }

        // The tutorial's steps (those TutorialEngine.SwitchMethods handles) each show their text; a step with a target puts
        // the mask over it, the steps that wait for the battle or the server show nothing more, the others show the one
        // button. An only-button step goes on only through the tagged button under the mask; a build buttons' step puts
        // the mask where its building's build buttons show that button.
        static readonly int[] Waiting = { 90, 120, 130, 140, 150, 160 };
        static readonly int[] OnlyButtons = { 80, 210, 260, 310 };
        static readonly Dictionary<int, TutorialEngine.FocusButton> BuildButtonSteps = new Dictionary<int, TutorialEngine.FocusButton>
        {
            { 200, TutorialEngine.FocusButton.Upgrade }, { 250, TutorialEngine.FocusButton.Build },
        };
        const int TutorialHints = 7, TutorialPointers = 2;

        // The tutorial: a canvas; a tap on its back panel goes to ClickOnButton; the mask (the hole over a step's target) is
        // a tutorial object; the buttons it points at are tutorial buttons, those of its button panels wait a second
        // before the next tap; the hints of the first battle's steps; each step's data.
        static void Tutorial(GameObject root, Interface ui)
        {
            TutorialEngine tutorial = root.GetComponentInChildren<TutorialEngine>();
            tutorial.gameObject.AddComponent<Canvas>();
            tutorial.BackPanel.AddComponent<Image>();
            tutorial.BackPanel.AddComponent<Button>().onClick.AddListener(() => tutorial.ClickOnButton());
            tutorial.RectMask.gameObject.AddComponent<Canvas>();
            tutorial.RectMask.gameObject.AddComponent<Image>();
            tutorial.RectMask.gameObject.tag = "TutorialObject";
            foreach (RectTransform panel in new[] { tutorial.OneButtonContainer, tutorial.TwoButtonContainer })
                for (int i = 0; i < (panel == tutorial.OneButtonContainer ? 1 : 2); i++)
                    TutorialButton(Child(panel.gameObject, "Button" + i), () => tutorial.StartCoroutine("Pause", null), 0f, 0f);
            tutorial.maskArrows = new GameObject[TutorialPointers];
            for (int i = 0; i < TutorialPointers; i++)
                tutorial.maskArrows[i] = Child(tutorial.gameObject, "Pointer" + i);
            for (int i = 0; i < TutorialHints; i++)
                tutorial.AdditionalStuff.MaskList.Add(Child(tutorial.gameObject, "Hint" + i));
            foreach (GameObject part in new[] { tutorial.RectMask.gameObject, tutorial.OneButtonContainer.gameObject, tutorial.TwoButtonContainer.gameObject, tutorial.TutorialText.gameObject, tutorial.blockGO })
                part.SetActive(false);

            // The buttons the steps point at, each where its window shows it.
            CapitalMap capital = root.GetComponentInChildren<CapitalMap>();
            BuildButtons buttons = capital.BuildButtons.GetComponent<BuildButtons>();
            TutorialButton(capital.BuildButton = buttons.BuildButton, buttons.Build, -150f, 0f);
            TutorialButton(capital.FastButton = buttons.SpeedUpButton, buttons.SpeedUp, 0f, -150f);
            TutorialButton(capital.UpgradeButton = buttons.UpgradeButton, buttons.Upgrade, 150f, 0f);
            CapitalBuildingWindow window = ui.CapitalBuildWindow.GetComponent<CapitalBuildingWindow>();
            TutorialButton(window.BuildButton, window.Build, -150f, -350f);
            TutorialButton(window.UpgradeButton, window.Upgrade, 150f, -350f);
            CityCaptureWindow capture = ui.CityCaptureWindow.GetComponent<CityCaptureWindow>();
            TutorialButton(capture.CaptureButton, capture.PressCapture, 0f, -300f);
            GameObject toCapital = root.GetComponentInChildren<MainPanel>().CapitalButton;
            TutorialButton(toCapital, ui.ToCapitalMap, -860f, 480f);
            BarrackWindow barracks = ui.BarrackWindowObject.GetComponent<BarrackWindow>();
            BarrackCard card = barracks.barrackCards[0];
            TutorialButton(card.gameObject, card.PressCard, -500f, 200f);
            TutorialButton(barracks.RightCard.gameObject, barracks.RightCard.PressHire, 500f, -300f);
            AcademiaCard academy = ui.AcademiaWindow.GetComponent<AcademiaWindow>().UpgradeCardList[0];
            TutorialButton(academy.UpgradeButton, academy.Upgrade, -500f, -200f);

            // Each step's target.
            Transform barrack = capital.BarrackObject.transform;
            Dictionary<int, RectTransform> places = new Dictionary<int, RectTransform>
            {
                { 20, barrack.Find("Place") as RectTransform }, { 30, window.BuildButton.transform as RectTransform },
                { 40, barrack.Find("SpeedUpPanel/SpeedUpButton") as RectTransform }, { 60, barrack as RectTransform },
                { 70, card.transform as RectTransform }, { 80, barracks.RightCard.transform as RectTransform },
                { 110, capture.CaptureButton.transform as RectTransform }, { 180, toCapital.transform as RectTransform },
                { 200, capital.UpgradeButton.transform as RectTransform }, { 210, window.UpgradeButton.transform as RectTransform },
                { 220, capital.CityHallObject.transform.Find("SpeedUpPanel/SpeedUpButton") as RectTransform },
                { 250, capital.BuildButton.transform as RectTransform }, { 260, window.BuildButton.transform as RectTransform },
                { 270, capital.AcademyObject.transform as RectTransform }, { 310, academy.UpgradeButton.transform as RectTransform },
            };
            for (int i = 0; i < tutorial.Steps.Length; i++)
            {
                TutorialEngine.StepsArray step = tutorial.Steps[i];
                step.UseText = true;
                step.TutorialText = "Tutorial.Name." + step.StepId;
                step.UseMask = places.TryGetValue(step.StepId, out step.TargetPosition);
                step.UseButtons = !step.UseMask && Array.IndexOf(Waiting, step.StepId) < 0;
                step.OnlyButton = Array.IndexOf(OnlyButtons, step.StepId) >= 0;
                step.UIReference = BuildButtonSteps.TryGetValue(step.StepId, out step.CapitalButton);
                tutorial.Steps[i] = step;
            }
        }

        // A button that a step may point at, in its own place on the screen.
        static void TutorialButton(GameObject go, UnityEngine.Events.UnityAction press, float x, float y)
        {
            ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
            if (go.GetComponent<Image>() == null)
                go.AddComponent<Image>();
            go.AddComponent<Button>().onClick.AddListener(press);
            go.tag = "TutorialButton";
        }

        static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, Flags).GetValue(owner);

        static GameObject Child(GameObject parent, string name, params Type[] types)
        {
            GameObject go = new GameObject(name, types);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
