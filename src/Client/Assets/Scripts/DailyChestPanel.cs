/*
 * Fills and shows the reward panel for an opened daily bonus. Gold and provision are shown as the
 * change from MainController's last stored values. The other three amounts come from the bonus's
 * reward info.
 */
using UnityEngine;

public class DailyChestPanel : MonoBehaviour
{
    [SerializeField]
    private DailyChestReward[] rewards;

    public void SetChestData(int chestID)
    {
        StaticClasses.DailyBonus daily = StaticData.Instance.Get.GetDailyBonus(chestID);
        RewardInfo res = BalanceController.Instance.getRewardInfo(daily.reward_id);

        // rewards needs five entries in this fixed order. Each entry hides itself when its amount
        // is zero or negative.
        rewards[0].SetData(Player.Gold - MainController.LastGoldValue);
        rewards[1].SetData(Player.Provision - MainController.LastCrystalsValue);
        rewards[2].SetData(res.DonateCurrency);
        rewards[3].SetData(res.QuestPoints);
        rewards[4].SetData(res.expeditionExp);

        gameObject.SetActive(true);
    }
}
