/*
 * Shows a pair of capital builders on one card: a buy panel with the price and duration of each,
 * or a status panel for whichever of the pair is active. SetBuilderStatus stores both builders in
 * the two BuyInfo slots. The private ActiveBuilder property then reads them back and prefers the
 * first slot, so the other calls depend on SetBuilderStatus having run. SetBuilderWork passes a
 * building, or null, to that active builder. BuyBuilder checks crystals before handing the chosen
 * builder to BuilderController for confirmation.
 */
using SimpleJSON;
using StaticClasses;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuilderCard : MonoBehaviour
{
    [SerializeField]
    private Image hammerBG;

    [SerializeField]
    private GameObject buyPanel;
    [SerializeField]
    private GameObject statusPanel;

    [SerializeField]
    private Text statusBuildingText;
    [SerializeField]
    private Text buildingTimeText;
    [SerializeField]
    private TimerLeft timer;

    [SerializeField]
    private BuyInfo[] buyInfo;
    
    public void SetBuilderStatus(CapitalBuilder limitedBuidler, CapitalBuilder unlimitedBuilder)
    {
        // A card that is not shown in the hierarchy keeps its previous slots and texts, because
        // the status is only refreshed while it is visible.
        if (gameObject.activeInHierarchy == false)
            return;

        buyInfo[0].SetInfo(limitedBuidler);
        buyInfo[1].SetInfo(unlimitedBuilder);
        
        var curActive = ActiveBuilder;

        if (curActive != null)
        {
            statusBuildingText.text = TextController.Instance.getText(ActiveBuilder.IsFreeBuilder ? "Label_Builder_Free" : ActiveBuilder.BuildingName);
            buildingTimeText.text = ActiveBuilder.IsFreeBuilder ? string.Empty : MainController.SecondsToTimer(curActive.WorkTime, true);
        }
        
        // Picks the background sprite: index 0 when neither builder is active, 1 when the active
        // builder is working on a building, and 2 when it is active and free.
        hammerBG.sprite = Storage.Instance.iconBG[curActive != null ? curActive.IsFreeBuilder ? 2 : 1 : 0];
        buyPanel.SetActiveSafe(curActive == null);
        statusPanel.SetActiveSafe(curActive != null);
        timer.UpdateTimerTime(curActive);
    }

    public void BuyBuilder(int index)
    {
        var curInfo = buyInfo[index];
        // The confirm window opens only when the crystal balance covers this slot's price;
        // otherwise nothing happens here.
        var isEnouthCrystalls = Interface.Instance.HasEnoughRes(curInfo.BuyCostAmount, ResourceType.Crystals);

        if (isEnouthCrystalls)
        {
            BuilderController.PrepareToBuy(curInfo.CurBuidler);
        }
    }

    public void SetBuilderWork(CapitalBuilding building)
    {
        // The call is ignored while the card is hidden or has no active builder, so a working
        // building is only tied to a builder on a visible card.
        if (gameObject.activeInHierarchy && ActiveBuilder != null)
            ActiveBuilder.SetWorkStatus(building);
    }

    private CapitalBuilder ActiveBuilder
    {
        get
        {
            if (buyInfo != null)
            {
                if (buyInfo[0].CurBuidler != null && buyInfo[0].CurBuidler.IsBuilderActive)
                    return buyInfo[0].CurBuidler;
                else if (buyInfo[1].CurBuidler != null && buyInfo[1].CurBuidler.IsBuilderActive)
                    return buyInfo[1].CurBuidler;
            }

            return null;
        }
    }

    [System.Serializable]
    private struct TimerLeft
    {
        [SerializeField]
        private Text timer;
        [SerializeField]
        private GameObject timerGO;

        public void UpdateTimerTime(CapitalBuilder builder)
        {
            // True only for an existing builder that is not the unlimited one, so the countdown
            // shows just for time-limited builders. It counts down from BuyTime plus the builder's
            // working_time, measured against the server time.
            var isUnlimitedBuilder = builder != null && builder.IsUnlimitedBuilder == false;
            timerGO.SetActiveSafe(isUnlimitedBuilder);

            if (isUnlimitedBuilder == true)
                timer.text = StockController.StockTimeString(Interface.GetTimeSpan(builder.BuyTime + builder.StaticBuilderData.working_time - TimeController.ServerTime), false);
        }
    }

    [System.Serializable]
    private struct BuyInfo
    {
        [SerializeField]
        private Text buyTime;
        [SerializeField]
        private Text buyCost;

        public int BuyCostAmount { get; private set; }
        public CapitalBuilder CurBuidler { get; private set; }

        public void SetInfo(CapitalBuilder builder)
        {
            BuyCostAmount = builder.StaticBuilderData.price_donate_currency;
            CurBuidler = builder;
            buyCost.text = BuyCostAmount.ToString();
            buyTime.text = builder.BuilderBuyTime;
        }
    }
}
