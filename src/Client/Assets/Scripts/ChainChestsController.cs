/*
 * Holds the player's current chain offer, parsed from a server JSON node, and shows or hides a
 * button by whether an offer exists. Other components read curChainChest and IsActive. Invoking
 * the static OnChainUpdate event re-syncs the button with IsActive.
 */
using System;
using UnityEngine;

public class ChainChestsController : MonoBehaviour
{
    public struct ChainChest
    {
        public int serverID;
        public int chainID;
        public bool isPurchased;
    }

    public ChainChest curChainChest
    {
        get; private set;
    }

    public bool IsActive
    {
        get; private set;
    }

    [SerializeField]
    private GameObject button;

    public static Action OnChainUpdate;

    private void Awake()
    {
        // Subscribed in Awake, so each OnChainUpdate invocation updates the button even while this
        // object is disabled.
        OnChainUpdate += UpdateButton;
    }

    private void UpdateButton()
    {
        button.SetActiveSafe(IsActive);
    }

    public void Parse(SimpleJSON.JSONNode node)
    {
        // A null node means there is no chain offer. In that case curChainChest keeps its previous
        // value, so readers must check IsActive first.
        IsActive = !node.IsNull();

        if (IsActive)
        {
            // is_purchased equal to 1 gives true; any other value gives false.
            curChainChest = new ChainChest()
            {
                serverID = node["id"].AsInt,
                chainID = node["inapp_chain_id"].AsInt,
                isPurchased = node["is_purchased"].AsInt == 1
            };
        }
    }
}
