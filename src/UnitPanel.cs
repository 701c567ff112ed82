/*
 * Builds and refreshes the battle's unit cards. RebuildButtons destroys the old cards, takes
 * sorted unit ids from GetUnitIDs and makes one card per id that has unit info. In a city capture
 * outside the editor, and in the map editor, the ids are the army's unit types with a positive
 * counter; otherwise they are the balance's available units. UpdatePanel and SetUnitCount repaint
 * the cards with a squad count, affordability and the ActiveUnitID mark. PressCard passes a card's
 * array index, id and cost to BattleInterface.PressSquad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Battle panel of unit cards: a tapped card selects its unit for placing (before the battle) or as a reinforcement.
public class UnitPanel : MonoBehaviour
{
    public static UnitPanel Instance;

    public UnitPanelCard CardPrefab;
    public Transform CardsRoot;
    public RectTransform startBattleBtn;
    public RectTransform InitPos;
    public UnitPanelCard[] CardsArray = new UnitPanelCard[0];

    /// <summary>
    /// MarkCardAsActive sets this id; DeselectActiveSquad sets it to 0 to clear the mark.
    /// </summary>
    private int ActiveUnitID;

    void Awake()
    {
        Instance = this;
    }

    bool IsEditor()
    {
        return MainController.Instance.MapMode == MainController.MapModes.Editor || ArmyController.Instance.MapEditor;
    }

    // Only a city capture spends the hired squads; the other battles are limited by points alone.
    bool CountsMatter()
    {
        return MainController.CurrentBattleType == BattleType.CityCapture && !IsEditor();
    }

    List<int> GetUnitIDs()
    {
        List<int> ids = new List<int>();
        // With MapEditor set, CountsMatter is false, yet the army counters still choose the list;
        // an editor opened only through MapMode takes the else branch.
        if (CountsMatter() || ArmyController.Instance.MapEditor)
        {
            foreach (KeyValuePair<int, int> counter in ArmyController.Instance.TypeCounters)
            {
                if (counter.Value > 0)
                {
                    ids.Add(counter.Key);
                }
            }
        }
        else
        {
            // The available units are loaded only when the dictionary is empty.
            if (BalanceController.Instance.AviableUnits.Count == 0)
            {
                BalanceController.Instance.GetAviableUnits();
            }
            ids.AddRange(BalanceController.Instance.AviableUnits.Keys);
        }
        // Ascending ids fix the card order, so the CardsArray index sent by PressCard and the card
        // chosen by SelectFirst do not depend on dictionary order.
        ids.Sort();
        return ids;
    }

    public void RebuildButtons()
    {
        foreach (UnitPanelCard old in CardsArray)
        {
            Destroy(old.gameObject);
        }

        List<UnitPanelCard> cards = new List<UnitPanelCard>();
        foreach (int unitID in GetUnitIDs())
        {
            UnitInfo info = BalanceController.Instance.GetUnitInfo(unitID);
            // An id without unit info gets no card, so CardsArray can be shorter than the id list.
            if (info == null)
            {
                continue;
            }
            UnitPanelCard card = Instantiate(CardPrefab, Vector3.zero, Quaternion.identity);
            card.transform.SetParent(CardsRoot);
            card.gameObject.SetActive(true);
            card.Initialize(unitID, info.command_points);
            card.CardButton.onClick.AddListener(card.Press);
            cards.Add(card);
        }
        CardsArray = cards.ToArray();
        UpdatePanel();
    }

    UnitPanelCard GetCard(int unitID)
    {
        foreach (UnitPanelCard card in CardsArray)
        {
            if (card.UnitID == unitID)
            {
                return card;
            }
        }
        return null;
    }

    public bool HasPointsForCurrentSquad(int unitID)
    {
        UnitInfo info = BalanceController.Instance.GetUnitInfo(unitID);
        // Points are checked first; in a counted battle a squad must also be left. Example: the
        // battle has the unit's command points but GetSquadCount returns 0 in a city capture, so
        // the result is false.
        if (info == null || !BattleController.Instance.HasAmountOfPoints(info.command_points))
        {
            return false;
        }
        return !CountsMatter() || ArmyController.Instance.GetSquadCount(unitID) > 0;
    }

    public void SetUnitCount(int unitID, int count)
    {
        UnitPanelCard card = GetCard(unitID);
        if (card != null)
        {
            // The count comes from the caller, not from ArmyController; -1 hides the count text on
            // the card. An id with no card changes nothing.
            card.Refresh(CountsMatter() ? count : -1, HasPointsForCurrentSquad(unitID), unitID == ActiveUnitID);
        }
    }

    public void UpdatePanel()
    {
        bool counted = CountsMatter();
        foreach (UnitPanelCard card in CardsArray)
        {
            int count = counted ? ArmyController.Instance.GetSquadCount(card.UnitID) : -1;
            card.Refresh(count, HasPointsForCurrentSquad(card.UnitID), card.UnitID == ActiveUnitID);
        }
    }

    public void MarkCardAsActive(int unitID)
    {
        ActiveUnitID = unitID;
        UpdatePanel();
    }

    public void DeselectActiveSquad()
    {
        ActiveUnitID = 0;
        UpdatePanel();
    }

    public void SelectFirst()
    {
        // On an empty panel nothing is selected; PressCard can still refuse the first card if it
        // is unaffordable.
        if (CardsArray.Length > 0)
        {
            PressCard(CardsArray[0]);
        }
    }

    // The editor picks units for reinforcement slots too, which cost no points.
    public void PressCard(UnitPanelCard card)
    {
        // Outside the editor, pressing an unaffordable card does nothing.
        if (!IsEditor() && !HasPointsForCurrentSquad(card.UnitID))
        {
            return;
        }
        BattleInterface.Instance.PressSquad(Array.IndexOf(CardsArray, card), card.UnitID, card.Cost, card.gameObject);
    }
}
