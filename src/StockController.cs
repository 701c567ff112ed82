/*
 * Shows the user's current stock offer: its taxed gold and prod, crystals, units, orders and
 * price. A per-second countdown to the offer's end is also displayed. userStock is static, so
 * StockButton reads and writes the same record. Enabling the window refreshes tax rates before
 * filling the fields. StockTimeString formats the remaining time for both the window and the
 * button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StockController : MonoBehaviour
{
	public static Singleton<StockController> Instance = new Singleton<StockController>();

    public StockFields stockInfo;

    /// <summary>
    /// The user's active offer: stock_id selects the static offer, start_timestamp marks its start,
    /// and stockBundleID is filled from the offer's name.
    /// </summary>
    public struct StockData
    {
        public int id;
        public int stock_id;
        public int start_timestamp;
        public string stockBundleID;
    }
    public static StockData userStock;

    //price Updater should be added in UpdateWindow()
    public PriceUpdater priceUpdater;

    public Text timer;
    private TimeSpan time;
    private WaitForSeconds second = new WaitForSeconds(1);

    void OnEnable()
    {
        MainController.Instance.UpdateTaxPerHour();
        UpdateWindow();
    }

    void OnDisable()
    {
        StopCoroutine(UpdateTimer());
    }

    void UpdateWindow()
    {
        var stock = StaticData.Instance.Get.StockByID(userStock.stock_id);
        userStock.stockBundleID = stock.name;

        // Assigning BundleID makes the PriceUpdater refresh its price.
        priceUpdater.BundleID = userStock.stockBundleID;
        stockInfo.gold.text = MainController.GetShopCurrencyWithTax(stock.gold, MainController.goldTaxPerHour, stock.gold_tax_hour).ToString();
        stockInfo.crystals.text = stock.donate_currency.ToString();
        stockInfo.prod.text = MainController.GetShopCurrencyWithTax(stock.gems, MainController.prodTaxPerHour, stock.gems_tax_hour).ToString();
        stockInfo.units.text = stock.unit_count.ToString();
        stockInfo.orders.text = stock.magic_dust.ToString();
        var endTime = stock.time_length + userStock.start_timestamp;
        time = Interface.GetTimeSpan(endTime - TimeController.ServerTime);
        StopCoroutine(UpdateTimer());
        // Only started while the object is active, since coroutines cannot run on an inactive one.
        if (gameObject.activeSelf)
        {
            StartCoroutine(UpdateTimer());
        }
    }


    IEnumerator UpdateTimer()
    {
        while (true)
        {
            timer.text = StockTimeString(time, true);
            yield return second;
            // The span only decreases locally; it is not re-read from server time while the
            // coroutine runs.
            time = time.Add(new TimeSpan(0, 0, -1));
        }
    }

    /// <summary>
    /// Full mode uses the absolute span's "d.hh:mm:ss" text. For example, 1 day 2:03:04 splits into
    /// "1" and "02:03:04" and becomes days label, 1, hours label, 02:03:04. Without a day part,
    /// only the clock text is shown.
    /// </summary>
    public static string StockTimeString(TimeSpan time, bool isFullTime)
    {
        if (isFullTime)
        {
            var timeString = time.Duration().ToString();
            MutableString sb = MutableString.Start;
            var splits = timeString.Split(new char[] { '.' });
            if (splits.Length > 1)
            {
                sb.Add(TextController.Instance.getText("Label_Days")).Add(" ").Add(splits[0]).Add(" ").Add(TextController.Instance.getText("Label_Time_Hours")).Add(" ");
            }
                sb.Add(splits[splits.Length - 1]);
            return sb.Build();
        }

        // Under a day, short mode shows hours and minutes: 5 h 7 min gives "05:07".
        if (time.Days < 1)
        {
            return MutableString.Start.Add(time.Hours.ToString("00")).Add(":").Add(time.Minutes.ToString("00")).Build();
        }

        // Rounds up past half a day: 2 days 13 h shows 3 days, and 2 days 12 h shows 2.
        var d = time.Days + (time.Hours > 12 ? 1 : 0);
        return MutableString.Start.Add(d).Add(" ").Add(TextController.Instance.getText("Label_Days")).Build();
    }

	/// <summary>
	/// Serializable so the five labels can be assigned in the inspector.
	/// </summary>
	[Serializable]
	public struct StockFields
	{
        public Text gold;
        public Text crystals;
        public Text prod;
        public Text units;
        public Text orders;
	}
}
