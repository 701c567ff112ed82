/*
 * Owns the eight builder records, pairs them onto four BuilderCards, and tracks how many builders
 * are bought and how many are busy. Parse reads the purchased builders from server JSON, marks
 * them active with their buy timestamps, and then calls UpdateBuildersStatus. That method counts
 * upgrading buildings, assigns them to cards and refreshes every card. The static members go
 * through THIS, which Awake sets, so Awake must run first. Buying takes two steps: PrepareToBuy
 * remembers the ID and opens the confirm window, then BuyConfirmed sends that ID to the server.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuilderController : MonoBehaviour
{
    [SerializeField]
    private BuilderCard[] builderCards;
    [SerializeField]
    private Text freeBuildersCount;

    [Header("Данные окна подтверждения"), SerializeField]
    private GameObject confirmWindow;
    [SerializeField]
    private Text confirmLabel;

    private CapitalBuilder[] builders;

    /// <summary>
    /// Serves both as the cap on bought builders and as the denominator of the free-builder label.
    /// </summary>
    private const int BUILDERS_COUNT = 4;
    private static BuilderController THIS;
    private int workBuildersCount;
    private int currentBuildersCount;
    private int curBuyID = -1;

    public static bool IsHaveAvailBuilders
    {
        get { return !(THIS.FreeBuildersCount == 0); }
    }
    public static bool IsAllBuildersBought
    {
        get { return THIS.currentBuildersCount == BUILDERS_COUNT; }
    }

    private int FreeBuildersCount
    {
        get { return currentBuildersCount - workBuildersCount; }
    }
    private void Awake()
    {
        THIS = this;
        // Each card gets one pair in (first, second) order. The first pair are both created with
        // the fake flag, the first of them already active, and Parse never changes these two.
        builders = new CapitalBuilder[]
        {
            new CapitalBuilder(true, 2, true),
            new CapitalBuilder(false, 2, true),

            new CapitalBuilder(false, 1),
            new CapitalBuilder(false, 2),

            new CapitalBuilder(false, 3),
            new CapitalBuilder(false, 4),

            new CapitalBuilder(false, 5),
            new CapitalBuilder(false, 6),
        };

        UpdateBuildersCard();
    }

    public static void ShowBuilderLimitWarning()
    {
        Interface.Instance.ShowMessageWindow((int)(IsAllBuildersBought == true ? WindowMessegeType.Warning : WindowMessegeType.ModelConvert), TextController.Instance.getText(IsAllBuildersBought == true ? "Label_All_Builders_Busy" : "Capital_Limit"));
    }

    public void UpdateBuildersStatus()
    {
        if (builders == null)
            return;
        
        workBuildersCount = 0;
        var buildingList = CapitalController.Instance.BuildingList;

        // Each building with a running upgrade takes the next card in list order, so
        // workBuildersCount is also the next card index. For example, upgrades on buildings 0 and
        // 3 go to cards 0 and 1, and cards 2 and 3 are then cleared with null.
        for (var f = 0; f < buildingList.Count; f++)
        {
            if (buildingList[f].UpgradeTime > 0)
            {
                builderCards[workBuildersCount].SetBuilderWork(buildingList[f]);
                ++workBuildersCount;
            }
        }

        freeBuildersCount.text = string.Format("{0} / {1}", FreeBuildersCount, BUILDERS_COUNT);

        for (var f = workBuildersCount; f < builderCards.Length; f++)
        {
            builderCards[f].SetBuilderWork(null);
        }

        UpdateBuildersCard();
    }


    public void UpdateBuildersCard()
    {
        builderCards[0].SetBuilderStatus(builders[0], builders[1]);
        builderCards[1].SetBuilderStatus(builders[2], builders[3]);
        builderCards[2].SetBuilderStatus(builders[4], builders[5]);
        builderCards[3].SetBuilderStatus(builders[6], builders[7]);

    }

    public void Parse(JSONNode node)
    {
        var boughtBuilders = new List<int>();
        // Starts at 1 to count the builder that is active from Awake. Example: if IDs 1 and 3
        // appear in the node, builder ID 1 takes node[0]'s timestamp, builder ID 3 takes
        // node[1]'s, and the count ends at 3.
        currentBuildersCount = 1;

        for (var b = 0; b < node.Count; b++)
        {
            boughtBuilders.Add(node[b]["inapp_builder_id"].AsInt); 
        }
        for (var b = 2; b < builders.Length; b++)
        {
            builders[b].IsBuilderActive = boughtBuilders.Contains(builders[b].ID);
            if (builders[b].IsBuilderActive)
            {
                builders[b].BuyTime = node[currentBuildersCount - 1]["created_timestamp"].AsInt;
                ++currentBuildersCount;
            }
        }

        UpdateBuildersStatus();
    }
    
    public static void PrepareToBuy(CapitalBuilder builder)
    {
        THIS.confirmLabel.text = TextController.SymbolReplacer('x', builder.BuilderBuyTime, TextController.Instance.getText("Label_Confirm_Builder_Buy"));
        THIS.curBuyID = builder.ID;
        THIS.confirmWindow.SetActive(true);
    }

    public void BuyConfirmed()
    {
        ServerController.Instance.BuyBuildersDonate(curBuyID);
    }
}
