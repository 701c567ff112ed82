/*
 * Builds a new expedition before it is sent. OnEnable resets the chosen unit and commander ID
 * lists, empties every slot, opens as many commander slots as the current expedition level allows,
 * and refreshes the summary card and the bonus cards. A slot's add button calls AcrivateAddPanel,
 * which remembers the slot index. The add panel then calls SetToSlot, which fills that slot and
 * appends IDs, while ClearSlot removes them again. SendExpedition turns the filled slots into
 * request data for the server.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class NewExpeditionWindow : MonoBehaviour
{
    [SerializeField] private ExpeditionAddPanel addUnitsPanel;
    [SerializeField] private ExpeditionAddCommander addCommandersPanel;

    [SerializeField] private ExpeditionUnitSlot[] unitSlots;
    [SerializeField] private ExpeditionCommanderSlot[] commanderSlots;

    [SerializeField] private GameObject hidePanel;

    [SerializeField] private Text expeditionLevelText;
    [SerializeField] private Text comandPointsCount;
    [SerializeField] private Text activeExpeditionsCount;
    [SerializeField] private Text comaderSlotsCount;

    [SerializeField] private NewExpeditionCommanderBonus[] commanderBonuses;

    int curExpCount;

    GameObject curActivePanel;
    /// <summary>
    /// Holds one entry per unit, so a slot with 3 of unit 7 adds 7 three times; the command point
    /// sum depends on this.
    /// </summary>
    List<int> unitIDs;
    List<int> commandersIDs;
    int curSlotComandPoints;
    /// <summary>
    /// Index of the slot whose add button was pressed. SetToSlot indexes the slot arrays with it,
    /// so AcrivateAddPanel has to run first.
    /// </summary>
    int curPressedSlot = -1;

    string textColor = "#DFDFB4FF";

    public int CurSlotComandPoints
    {
        get { return curSlotComandPoints; }
    }

    void OnEnable()
    {
        unitIDs = new List<int>();
        commandersIDs = new List<int>();
        UpdateSlots();
        UpdateCard();
        UpdateCommanderInfo();
    }

    void OnDisable()
    {
        // Passing true forces the navigation arrows hidden.
        ExpeditionController.Instance.UpdateArrowsActive(true);
    }


    void UpdateCard()
    {
        StaticClasses.ExpeditionLevel curLevel = StaticData.Instance.Get.CurExpeditoinLevel();
        expeditionLevelText.text = curLevel.expedition_level.ToString();
        UpdateCurSlotComandPoints();
        // Each count is shown as the current value followed by the level cap in brackets and in
        // color, e.g. 12 (40).
        comandPointsCount.text = MutableString.Start.Add(curSlotComandPoints).Add(" ").Add(TextController.SetColor("(" + curLevel.expedition_command_points.ToString() + ")", textColor)).Build();
        activeExpeditionsCount.text = MutableString.Start.Add(ExpeditionController.Instance.ExpeditionsCount).Add(" ").Add(TextController.SetColor("(" + curLevel.expedition_number.ToString() + ")", textColor)).Build();
        comaderSlotsCount.text = MutableString.Start.Add(commandersIDs.Count).Add(" ").Add(TextController.SetColor("(" + curLevel.commander_slots.ToString() + ")", textColor)).Build();
    }

    void UpdateSlots()
    {
        for (int i = 0; i < unitSlots.Length; i++)
        {
            // -1 marks an empty slot.
            unitSlots[i].SetData(-1, 0);
        }
        int actSlotNumber = StaticData.Instance.Get.CurExpeditoinLevel().commander_slots;
        for (int i = 0; i < commanderSlots.Length; i++)
        {
            commanderSlots[i].SetData(-1, 0);
            // Slots past the level's commander_slots are locked; with 2 allowed, slots 0 and 1 get
            // ADD and the rest get CLOSED.
            commanderSlots[i].SetSlot(i < actSlotNumber ? ExpeditionSlotState.ADD : ExpeditionSlotState.CLOSED);
        }
    }

    void UpdateCurSlotComandPoints()
    {
        curSlotComandPoints = 0;
        for (int w = 0; w < unitIDs.Count; w++)
        {
            curSlotComandPoints += BalanceController.Instance.GetUnitInfo(unitIDs[w]).command_points;
        }
    }

    public int UnitsAlreadyUsedCount(int unitID)
    {
        int counter = 0;
        for (int i = 0; i < unitSlots.Length; i++)
        {
            // A slot adds to the count only if it holds this unit.
            counter += unitSlots[i].GetUnitsCount(unitID);
        }
        return counter;
    }

    public void AcrivateAddPanel(int slot, bool isUnits)
    {
        curPressedSlot = slot;
        IExpeditionAddPanel tempPanel = isUnits ? addUnitsPanel : (IExpeditionAddPanel)addCommandersPanel;

        tempPanel.ActivatePanel();
        curActivePanel = tempPanel.GetPanelGO();
        hidePanel.SetActiveSafe(true);
    }

    public void SetToSlot(int unitID, int unitsCount = -1)
    {
        // A count of -1 (the default) means a commander, and Mathf.Abs turns it into 1 so one
        // commander ID is recorded. For example, SetToSlot(7, 3) puts 3 of unit 7 in the pressed
        // unit slot and adds 7 to unitIDs three times.
        bool isUnits = unitsCount != -1;
        IExpeditionSlot tempSlot = isUnits ? unitSlots[curPressedSlot] : (IExpeditionSlot)commanderSlots[curPressedSlot];
        List<int> tempIDList = isUnits ? unitIDs : commandersIDs;
        unitsCount = Mathf.Abs(unitsCount);
        tempSlot.SetData(unitID, unitsCount);

        for (int i = 0; i < unitsCount; i++)
        {
            tempIDList.Add(unitID);
        }
        UpdateCommanderInfo();
        UpdateCard();
        DeactPanel();
    }

    void UpdateCommanderInfo()
    {
        for (int i = 0; i < commanderBonuses.Length; i++)
        {
            // Bonus card i mirrors the i-th chosen commander; extra cards are hidden.
            if (i < commandersIDs.Count)
            {
                commanderBonuses[i].SetCard(commandersIDs[i]);
            }
            else
            {
                commanderBonuses[i].Deact();
            }
        }
    }

    public void ClearSlot(int id, int count, bool isUnits)
    {
        List<int> tempIDList = isUnits ? unitIDs : commandersIDs;
        for (int i = 0; i < count; i++)
        {
            // List.Remove drops one matching entry per call, so count calls undo the count entries
            // that SetToSlot added.
            tempIDList.Remove(id);
        }
        UpdateCommanderInfo();
        UpdateCard();
    }

    public void DeactPanel()
    {
        if(curActivePanel != null)
        {
            curActivePanel.SetActive(false);
        }
        curActivePanel = null;
        hidePanel.SetActiveSafe(false);
    }

    public bool IsAllUnitsUsed(int unitID)
    {
        // True when every owned unit of this type is already placed, or when one unit costs more
        // command points than a slot may still take.
        return Player.TypedUserUnits[unitID] == UnitsAlreadyUsedCount(unitID) || BalanceController.Instance.GetUnitInfo(unitID).command_points > ExpeditionController.SlotComandPoints;
    }
    
    public bool IsCommanderUsed(int id)
    {
        return commandersIDs.Contains(id);
    }

    public void SendExpedition()
    {
        // Units are required; commanders are optional.
        if(unitIDs.Count == 0)
        {
            Interface.Instance.ShowMessageWindow(1, TextController.Instance.getText("Label_Empty_Expedition"));
            return;
        }
        List<ExpeditionSlotRequestData> unitsSlots = new List<ExpeditionSlotRequestData>();
        List<ExpeditionSlotRequestData> commandersSlots = new List<ExpeditionSlotRequestData>();
        for (int i = 0; i < unitSlots.Length; i++)
        {
            if (unitSlots[i].UnitID != -1)
            {
                // The array index i is sent as slotNumber, so empty slots leave gaps in the
                // numbering.
                unitsSlots.Add(new ExpeditionSlotRequestData { slotNumber = i, unitID = unitSlots[i].UnitID, unitsCount = unitSlots[i].GetUnitsCount(unitSlots[i].UnitID) });
            }
        }
        for (int i = 0; i < commanderSlots.Length; i++)
        {
            if (commanderSlots[i].CommanderID != -1)
            {
                // Commander slots send the player's free commander of that type, or -1 if none is
                // found; unitsCount stays 0.
                commandersSlots.Add(new ExpeditionSlotRequestData { slotNumber = i, unitID = ExpeditionController.Instance.GetFreeCommanderWithID(commanderSlots[i].CommanderID) });
            }
        }
        ServerController.Instance.ExpeditionStart(unitsSlots, commandersSlots);
    }
    public class ExpeditionSlotRequestData
    {
        public int slotNumber;
        public int unitID;
        public int unitsCount;
    }
}
