/*
 * Unity store front for in-app purchases. BuyProductID starts one store purchase at a time and
 * shows the loading overlay, and OnPaid or OnFailed clears both. A paid product waits in
 * pendingTransactions while its receipt goes to the server through ServerController.processBuy,
 * and EndTransaction drops it once the server has credited it. Start raises PricesUpdate once, for
 * the listeners subscribed by then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopController : MonoBehaviour
{
    public static ShopController Instance;

    /// <summary>
    /// Raised when the store's prices are known
    /// </summary>
    public static event Action PricesUpdate;

    /// <summary>
    /// Product being bought at the store, null when none
    /// </summary>
    private string curPurchase;

    /// <summary>
    /// Paid purchases that the server has not yet confirmed
    /// </summary>
    private List<string> pendingTransactions = new List<string>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        if (PricesUpdate != null)
        {
            PricesUpdate();
        }
    }

    public static string GetPrice(string productID)
    {
        return Store.GetPrice(productID);
    }

    public void BuyProductID(string productID)
    {
        // A second purchase is refused while curPurchase is set, so only one store call is ever in
        // flight.
        if (string.IsNullOrEmpty(productID) || curPurchase != null)
        {
            return;
        }
        curPurchase = productID;
        Interface.Instance.ServerLoading(true);
        Store.Purchase(productID, receipt => OnPaid(productID, receipt), OnFailed);
    }

    private void OnPaid(string productID, string receipt)
    {
        curPurchase = null;
        Interface.Instance.ServerLoading(false);
        pendingTransactions.Add(productID);

        PurchaseVO purchase = new PurchaseVO();
        purchase.parse(receipt);
        // When PurchaseVO finds no signed data or no receipt inside the store receipt, the whole
        // raw receipt is sent in its place.
        string signedData = string.IsNullOrEmpty(purchase.SignedData) ? receipt : purchase.SignedData;
        string storeReceipt = string.IsNullOrEmpty(purchase.Receipt) ? receipt : purchase.Receipt;
        ServerController.Instance.processBuy(productID, signedData, storeReceipt);
    }

    private void OnFailed(string productID, string reason)
    {
        curPurchase = null;
        Interface.Instance.ServerLoading(false);
        LogController.Log("Purchase of " + productID + " failed: " + reason, LogController.LogType.Warning);
    }

    /// <summary>
    /// The server has credited the purchase
    /// </summary>
    public void EndTransaction(string productID)
    {
        pendingTransactions.Remove(productID);
    }
}
