/*
 * Card for one bonus-chest sale. SetChest fills the reward texts from static chest data and
 * restarts a countdown coroutine for the purchase cooldown. While the chest is purchased and its
 * cooldown is running, the buy button stays disabled and a timer is shown. An unpurchased chest
 * gets an enabled button labeled available. The coroutine runs only while the object is active in
 * the hierarchy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChestsBonusCard : MonoBehaviour
{
    private ChestsBonusController.SaleChest curChest;

    [SerializeField]
    private Text donate;

    [SerializeField]
    private Text gold;

    [SerializeField]
    private Text food;

    [SerializeField]
    private Text orders;

    [SerializeField]
    private Text units;

    [SerializeField]
    private PriceUpdater price;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private Text timer;

    /// <summary>
    /// Cooldown length in seconds from static data; UpdateTimer adds it to curChest.createTime.
    /// </summary>
    private int chestCurCD;


    private void OnEnable()
    {
        // Before any SetChest, curChest is the default value, so isPurchesed is false and the card
        // shows as available.
        RestartCoroutine();
    }

    private void RestartCoroutine()
    {
        // StartCoroutine needs an active object. When the object is inactive, OnEnable restarts
        // the coroutine later.
        if (!gameObject.activeInHierarchy)
            return;

        // Stops any running countdown so only one timer writes the text.
        StopAllCoroutines();

        StartCoroutine(UpdateTimer());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }


    /// <summary>
    /// Set chest and update data
    /// </summary>
    public void SetChest(ChestsBonusController.SaleChest chest)
    {
        curChest = chest;
        StaticClasses.ChestsBonus chestStatic = StaticData.Instance.Get.GetChestBonus(chest.chestID);

        food.text = MainController.GetShopCurrencyWithTax(chestStatic.gems, MainController.prodTaxPerHour, chestStatic.gems_tax_hour).ToString();
        gold.text = MainController.GetShopCurrencyWithTax(chestStatic.gold, MainController.goldTaxPerHour, chestStatic.gold_tax_hour).ToString();
        orders.text = chestStatic.magic_dust.ToString();
        units.text = chestStatic.unit_count.ToString();
        donate.text = chestStatic.donate_currency.ToString();
        chestCurCD = chestStatic.cooldown;

        // price may be left unassigned; the bundle id is set only when it exists.
        if (price != null)
            price.BundleID = chestStatic.package_id;

        RestartCoroutine();
    }

    /// <summary>
    /// Update time cooldiwn
    /// </summary>
    IEnumerator UpdateTimer()
    {
        // Remaining seconds measured against the server clock. For example, createTime 1000,
        // cooldown 3600 and ServerTime 2000 give 2600.
        int timeLeft = curChest.createTime + chestCurCD - TimeController.ServerTime;
        // The button is locked up front, so it stays disabled throughout the countdown.
        buyButton.interactable = false;

        // After the first read, the count drops by one per waited second and does not re-read
        // server time.
        while (curChest.isPurchesed && timeLeft > 0)
        {
            timer.text = MainController.SecondsToTimer(timeLeft, true);
            yield return TimeController.WaitOneSecond;
            --timeLeft;
        }

        // Once the cooldown ends, a purchased chest gets an empty timer and its button stays
        // disabled. Only an unpurchased chest becomes buyable.
        if (curChest.isPurchesed)
        {
            timer.text = string.Empty;
        }
        else
        {
            buyButton.interactable = true;
            timer.text = TextController.Instance.getText("Label_Available", false);
        }
    }
}
