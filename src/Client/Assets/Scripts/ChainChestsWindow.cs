/*
 * Window that shows the current chain offer: the rewards and prices of the active step, plus a row
 * of cards for the steps. It reads its state from the shared ChainChestsController and refreshes
 * on enable and on every OnChainUpdate while enabled. If no offer is active, it calls
 * Interface.ChainWindowState(false) instead of drawing. BuyChain is the purchase entry point,
 * paying either in crystals through the server or through the store by package id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChainChestsWindow : MonoBehaviour
{
    /// <summary>
    /// Serialized group of text fields for the active step. UpdateData fills them from static chest
    /// data looked up by chainID.
    /// </summary>
    [Serializable]
    private struct ChestData
    {
        [SerializeField]
        private Text food;
        [SerializeField]
        private Text gold;
        [SerializeField]
        private Text orders;
        [SerializeField]
        private Text costGems;
        [SerializeField]
        private PriceUpdater costCurrency;
        [SerializeField]
        private Text profit;

        public void UpdateData(ChainChestsController.ChainChest data)
        {
            StaticClasses.ChainChests st = StaticData.Instance.Get.GetChest(data.chainID);

            // Food and gold are not shown raw. They go through GetShopCurrencyWithTax with the
            // current hourly rate and the chest's tax-hour value.
            food.text = MainController.GetShopCurrencyWithTax(st.gems, MainController.prodTaxPerHour, st.gems_tax_hour).ToString();
            gold.text = MainController.GetShopCurrencyWithTax(st.gold, MainController.goldTaxPerHour, st.gold_tax_hour).ToString();
            orders.text = st.magic_dust.ToString();
            // SymbolReplacer receives 'x', the profit number as text, and the localized
            // Label_Profit string.
            profit.text = TextController.SymbolReplacer('x', string.Format("{0}",st.profit), TextController.Instance.getText("Label_Profit"));
            costGems.text = st.price_donate_currency.ToString();
            // The PriceUpdater gets the store package id, so the real-money price is driven by
            // that bundle rather than set here.
            costCurrency.BundleID = st.package_id;
        }
    }

    /// <summary>
    /// Current chest data
    /// </summary>
    [SerializeField]
    private ChestData curChestData;

    /// <summary>
    /// Chains cards
    /// </summary>
    [SerializeField]
    private ChainChestCard[] chainCards;

    private ChainChestsController chainChestsController;

    private void Awake()
    {
        // The controller reference is cached in Awake, so OnlineBuffer must already hold it when
        // this window awakens.
        chainChestsController = OnlineBuffer.Instance.chainChestsController;        
    }

    private void OnEnable()
    {
        // The handler is subscribed before the first refresh and removed in OnDisable, so the
        // window redraws from the static event only while it is enabled.
        ChainChestsController.OnChainUpdate += UpdateWindow;
        UpdateWindow();
    }

    private void OnDisable()
    {
        ChainChestsController.OnChainUpdate -= UpdateWindow;
    }

    /// <summary>
    /// Update data
    /// </summary>
    private void UpdateWindow()
    {
        // Without an active offer, nothing is redrawn and the chain window state is set to false.
        // The stale curChainChest data is therefore not displayed.
        if (!chainChestsController.IsActive)
        {
            Interface.Instance.ChainWindowState(false);
            return;
        }

        curChestData.UpdateData(chainChestsController.curChainChest);
        UpdateCards();
    }

    private void UpdateCards()
    {
        // Every card receives the same active step and purchased flag. Each card works out its own
        // state from its sibling index.
        int activeID = chainChestsController.curChainChest.chainID;

        for (int x = 0; x < chainCards.Length; ++x)
        {
            chainCards[x].SetNode(activeID, chainChestsController.curChainChest.isPurchased);
        }
    }

    /// <summary>
    /// Request buy chain
    /// </summary>
    public void BuyChain(bool isDonate)
    {
        if (isDonate)
        {
            StaticClasses.ChainChests st = StaticData.Instance.Get.GetChest(chainChestsController.curChainChest.chainID);
            // The server purchase is requested only if the player holds the step's crystal price;
            // otherwise no request is sent.
            if (Interface.Instance.HasEnoughRes(st.price_donate_currency, ResourceType.Crystals))
            {
                ServerController.Instance.BuyChainDonate();
            }
        }
        else
        {
            // The store purchase uses the package id of the active step.
            ShopController.Instance.BuyProductID(StaticData.Instance.Get.GetChest(chainChestsController.curChainChest.chainID).package_id);
        }
    }  
}
