// The campaign's parts as the main scene holds them: the event system, the capture dialog, the location lists, the
// storyline's panels, answer buttons and reward cards.
using System;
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
