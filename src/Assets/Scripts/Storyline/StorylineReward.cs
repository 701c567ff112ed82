/*
 * Shows the rewards of a storyline answer as a row of cards. StartReward turns a RewardInfo into a
 * list of its non-zero resources, gives each an x position, fills one card per entry and starts
 * the first card. When a card finishes moving it calls NextResAnim to start the next one, and
 * after the last card the controller is told to unblock input. EndReward resets the cards, drops
 * the list and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorylineReward : MonoBehaviour
{
    public StorylineRewardCard[] rewardCards;

    private List<StorylineRewardResources> rewards;

    private int curRewID;

    private StorylineController slController;

    private void Awake()
    {
        slController = FindObjectOfType<StorylineController>();
    }

    public void StartReward(RewardInfo ri)
    {
        gameObject.SetActive(true);

        curRewID = 0;
        InitCurReward(ri);

        // With nothing to show, the step ends at once and no card animates.
        if (rewards.Count == 0)
        {
            slController.EndStep();
            return;
        }
        CalcRevardPos();

        // rewardCards needs at least as many entries as there are rewards.
        for (int i = 0; i < rewards.Count; i++)
        {
            ResourceType t = rewards[i].res;
            rewardCards[i].SetInfo(Storage.Instance.GetResIcoByType(t), TextController.ResLabelByType(t), rewards[i].amount.ToString());
        }
        NextResAnim();
    }

    public void EndReward()
    {
        for (int i = 0; i < rewardCards.Length; i++)
        {
            rewardCards[i].ResetActive();
        }
        rewards = null;
        gameObject.SetActive(false);
    }

    public void NextResAnim()
    {
        if (curRewID < rewards.Count)
        {
            // A non-negative amount plays the win animation and sound, and a negative one the loss
            // ones.
            rewardCards[curRewID].StartAnim(rewards[curRewID].xPos, rewards[curRewID].amount >= 0);
            curRewID++;
        }
        else
        {
            slController.RewardAnimEnd();
        }
    }

    private void InitCurReward(RewardInfo ri)
    {
        // Resources are added in a fixed order and zero amounts are left out, so at most six
        // entries are produced.
        rewards = new List<StorylineRewardResources>();
        if (ri.Exp != 0)
        {
            rewards.Add(new StorylineRewardResources() { res = ResourceType.Exp, amount = ri.Exp });
        }

        if (ri.Gold != 0)
        {
            rewards.Add(new StorylineRewardResources() { res = ResourceType.Gold, amount = ri.Gold });
        }

        if (ri.Crystals != 0)
        {
            rewards.Add(new StorylineRewardResources() { res = ResourceType.Provision, amount = ri.Crystals });
        }

        if (ri.DonateCurrency != 0)
        {
            rewards.Add(new StorylineRewardResources() { res = ResourceType.Crystals, amount = ri.DonateCurrency });
        }

        if (ri.UnitsCount != 0)
        {
            rewards.Add(new StorylineRewardResources() { res = ResourceType.Units, amount = ri.UnitsCount });
        }

        if (ri.MagicDust != 0)
        {
            rewards.Add(new StorylineRewardResources() { res = ResourceType.Orders, amount = ri.MagicDust });
        }
    }

    private void CalcRevardPos()
    {
        int i = rewards.Count;
        int[] pos;
        // Counts from 1 to 5 get fixed, centred x offsets; e.g. three rewards sit at -200, 0 and
        // 200.
        switch (i)
        {
            case 1:
                pos = new int[1] { 0 };
                break;
            case 2:
                pos = new int[2] { -125, 125 };
                break;
            case 3:
                pos = new int[3] { -200, 0, 200 };
                break;
            case 4:
                pos = new int[4] { -400, -150, 150, 400 };
                break;
            case 5:
                pos = new int[5] { -250, -150, 0, 150, 250 };
                break;
            default:
                pos = new int[0];
                break;
        }
        for (int n = 0; n < i; n++)
        {
            rewards[n].xPos = pos[n];
        }
    }

    public class StorylineRewardResources
    {
        public ResourceType res;
        public int amount;
        public int xPos;
    }
}
