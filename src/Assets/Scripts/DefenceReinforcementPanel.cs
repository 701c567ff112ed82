using System.Collections.Generic;
using UnityEngine;

// Reinforcement slots of the league defence editor; the saved defence army sends them in by SpawnOrder.
public class DefenceReinforcementPanel : MonoBehaviour
{
    public static DefenceReinforcementPanel Instance;

    public DefenceReinforcementSlot[] Slots = new DefenceReinforcementSlot[0];
    public List<ArmyInfo> ReinforcedSquads = new List<ArmyInfo>();

    void Awake()
    {
        Instance = this;
        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].Order <= 0)
            {
                Slots[i].Order = i + 1;
            }
        }
    }

    public void UpdateSlots()
    {
        foreach (DefenceReinforcementSlot slot in Slots)
        {
            int unitID = 0;
            foreach (ArmyInfo info in ReinforcedSquads)
            {
                if (info.SpawnOrder == slot.Order)
                {
                    unitID = info.TypeID;
                }
            }
            slot.Show(unitID);
        }
    }

    // A tapped slot takes the unit picked in the editor, or is emptied when none is picked.
    public void SlotPressed(DefenceReinforcementSlot slot)
    {
        ReinforcedSquads.RemoveAll(info => info.SpawnOrder == slot.Order);

        int unitID = EditDefenceController.Instance.SelectedUnitID;
        if (unitID > 0 && unitID != slot.UnitID)
        {
            ArmyInfo info = new ArmyInfo();
            info.TypeID = unitID;
            info.SpawnOrder = slot.Order;
            info.Rotation = PlayerZone.Instance.RotationZ;
            ReinforcedSquads.Add(info);
        }

        UpdateSlots();
        EditDefenceController.Instance.DefenceChange();
    }
}
