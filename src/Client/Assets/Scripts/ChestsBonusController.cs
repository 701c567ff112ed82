/*
 * Parses the two bonus-chest sales from a server JSON array and pushes each one to its card.
 * GetChest maps the ad chest to index 0 and the other chest to index 1. ChestAD shows an ad and
 * passes SendRequest as its callback, which sends the daily chest purchase request.
 */
using UnityEngine;

public class ChestsBonusController : MonoBehaviour
{
    /// <summary>
    /// Cards to buy
    /// </summary>
    [SerializeField]
    private ChestsBonusCard[] cards;

    /// <summary>
    /// Current sales
    /// </summary>
    private SaleChest[] curChestData
    {
        get; set;
    }

    /// <summary>
    /// Windows activity
    /// </summary>
    public bool IsActive
    {
        get; private set;
    }

    /// <summary>
    /// Get chest by ad flag
    /// </summary>
    public SaleChest GetChest(bool isADChest)
    {
        // curChestData is assigned only by a Parse with a non-null node, so call GetChest only
        // after one.
        return curChestData[isADChest ? 0 : 1];
    }

    /// <summary>
    /// Parse data
    /// </summary>
    public void Parse(SimpleJSON.JSONNode node)
    {
        // A null node only clears IsActive; the previous sale data and card contents stay as they
        // were.
        IsActive = !node.IsNull();

        if (IsActive)
        {

            // Exactly two entries are read, so the node must hold at least two elements, each with
            // id, chest_id, is_purchased and timestamp.
            curChestData = new SaleChest[2]
            {
                new SaleChest()
                {
                    serverID = node[0]["id"].AsInt,
                    chestID = node[0]["chest_id"].AsInt,
                    isPurchesed = node[0]["is_purchased"].AsInt == 1,
                    createTime = node[0]["timestamp"].AsInt
                },

                new SaleChest()
                {
                    serverID = node[1]["id"].AsInt,
                    chestID = node[1]["chest_id"].AsInt,
                    isPurchesed = node[1]["is_purchased"].AsInt == 1,
                    createTime = node[1]["timestamp"].AsInt
                }
            };

            // cards needs at least two entries, and card order matches node order.
            cards[0].SetChest(curChestData[0]);
            cards[1].SetChest(curChestData[1]);
        }
    }

    /// <summary>
    /// Show AD
    /// </summary>
    public void ChestAD()
    {
        // SendRequest is handed to ShowAD as the callback.
        AdController.ShowAD(SendRequest);
    }

    /// <summary>
    /// Sned request
    /// </summary>
    private void SendRequest()
    {
        // The request passes only empty strings; no chest id is sent from here.
        ServerController.Instance.BuyDeailyChest(string.Empty, string.Empty, string.Empty);
    }


    public struct SaleChest
    {
        public int serverID;
        public int chestID;
        public bool isPurchesed;
        public int createTime;
    }
}
