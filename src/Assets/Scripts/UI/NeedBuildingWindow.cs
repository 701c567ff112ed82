/*
 * Shows which buildings and research the player still lacks before a building can be built or
 * upgraded. Each method walks CardList and activates only the cards whose BuildingID matches a
 * need, hiding the rest, so the panel reflects just the latest call. UpdateNeedList reads the
 * level's condition IDs from BalanceController. It keeps each building that CapitalController
 * reports as not yet built to the needed level, and it shows ScienceCard for a required common
 * upgrade the player has not learned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NeedBuildingWindow : WarningWindow {

    public List<BuildingRequestCard> CardList;
    public ScienceRequestCard ScienceCard;

    // Use this for initialization
    void Start () {
        
    }

    void OnEnable() {
        // Runs on every activation, not only the first, so the size is reset each time the window
        // opens.
        ResetSize();
    }

    
    /// <summary>
    /// Shows only the card for building ID 1, set to the given level; ScienceCard is left in
    /// whatever state it already had.
    /// </summary>
    public void UpdateCapitalLimit(int TownHallLevel)
    {
        foreach (BuildingRequestCard card in CardList)
        {
            if (card.BuildingID == 1)
            {
                card.UpdateInfo(TownHallLevel);
                card.gameObject.SetActive(true);
            }
            else {
                card.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Filters the cards the same way as UpdateCapitalLimit but for any building ID, and also hides
    /// ScienceCard.
    /// </summary>
    public void SetNeedBuilding(int RequiredBuilding, int Level)
    {
        foreach (BuildingRequestCard card in CardList)
        {
            if (card.BuildingID == RequiredBuilding)
            {
                card.UpdateInfo(Level);
                card.gameObject.SetActive(true);
            }
            else {
                card.gameObject.SetActive(false);
            }
        }

        ScienceCard.gameObject.SetActive(false);
    }

    public void UpdateNeedList(int CurrentBuildingID,int Level)
    {
        // Keyed by building ID so each card can look up its required level. Add expects each
        // missing building to come from one condition only; a second entry for the same ID would
        // throw.
        Dictionary<int,ConditionInfo> RequiredBuildings = new Dictionary<int, ConditionInfo>();

        CapitalBuildingInfo BuildInfo = BalanceController.Instance.GetCapitalBuilding(CurrentBuildingID);
        CapitalBuildingLevel LevelInfo = BuildInfo.GetLevelInfo(Level);

        int[] ConditionID = LevelInfo.BuildConditionID;

        int ScienceID = 0;

        for (int n = 0; n < ConditionID.Length; n++)
        {

            int ID = ConditionID[n];

            // Condition IDs of zero or below are treated as empty slots and skipped.
            if (ID > 0)
            {
                ConditionInfo ConditionInfo = BalanceController.Instance.getConditionInfo(ID);
                if (ConditionInfo.CapitalBuildingID > 0)
                {
                    if (!CapitalController.Instance.HasBuilding(ConditionInfo.CapitalBuildingID, ConditionInfo.CapitalBuildingLevel))
                    {
                        RequiredBuildings.Add(ConditionInfo.CapitalBuildingID, ConditionInfo);
                    }
                }

                if (ConditionInfo.ScienceCommonID > 0)
                {

                    // Only one science requirement is kept: if several conditions name one, the
                    // last in array order wins.
                    ScienceID = ConditionInfo.ScienceCommonID;
                }
            }
        }


        foreach (BuildingRequestCard card in CardList)
        {
            if (RequiredBuildings.ContainsKey(card.BuildingID))
            {
                ConditionInfo Info = RequiredBuildings[card.BuildingID];
                    card.UpdateInfo(Info.CapitalBuildingLevel);
                card.gameObject.SetActive(true);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }

        // ScienceCard appears only when a science is required and the player has not learned it;
        // in every other case it is hidden.
        if (ScienceID > 0)
        {
            if (!BalanceController.Instance.isCommonUpgradeIsLearned(ScienceID))
            {
                ScienceCard.UpdateInfo(ScienceID);
                ScienceCard.gameObject.SetActive(true);
            }
            else {
                ScienceCard.gameObject.SetActive(false);
            }   
        }
        else
        {
            ScienceCard.gameObject.SetActive(false);
        }

    }

    public void Close()
    {
        Interface.Instance.CloseMessageWindow(4);
    }

}
