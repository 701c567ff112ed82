/*
 * Shows the remaining time of the user's current stock offer on a button, refreshed each second.
 * The button hides itself once server time reaches the offer's end. The shine graphic spins
 * continuously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StockButton : MonoBehaviour
{
    public RectTransform shine;
    public Text timer;

    private TimeSpan time;
    private int endTime;
    private WaitForSeconds second = new WaitForSeconds(1);

    void OnEnable()
    {
        if (StaticData.Instance != null)
        {
            var stock = StaticData.Instance.Get.StockByID(StockController.userStock.stock_id);
            StockController.userStock.stockBundleID = stock.name;
            // The end time is the offer's start plus its length, in the same units as
            // TimeController.ServerTime.
            endTime = stock.time_length + StockController.userStock.start_timestamp;
            time = Interface.GetTimeSpan(endTime - TimeController.ServerTime);
            StartCoroutine(UpdateTimer());
        }
    }

    IEnumerator UpdateTimer()
    {
        while (true)
        {
            if (TimeController.ServerTime >= endTime)
            {
                gameObject.SetActive(false);
                break;
            }
            timer.text = string.Format("{0}\n{1}", TextController.Instance.getText("Label_Left"), StockController.StockTimeString(time, false));
            yield return second;
            // The displayed span is counted down locally, while the hide check above uses server
            // time.
            time = time.Add(new TimeSpan(0, 0, -1));
        }
    }

    void Update()
    {
        shine.Rotate(0, 0, 50 * Time.deltaTime);
    }
}
