using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Wounded units kept in the hospital (units_hospital of the login and of the battle answers).
/// </summary>
public class HospitalController : MonoBehaviour
{
    public Dictionary<int, Player.UserUnitInfo> WoundedUnits = new Dictionary<int, Player.UserUnitInfo>();

    public void Parse(JSONNode units)
    {
        WoundedUnits.Clear();
        if (units == null)
            return;

        for (int i = 0; i < units.Count; i++)
        {
            JSONNode unitNode = units[i];
            Player.UserUnitInfo info = new Player.UserUnitInfo();
            info.DynamicID = unitNode["id"].AsInt;
            info.unitID = unitNode["unit_id"].AsInt;
            WoundedUnits[info.DynamicID] = info;
        }
    }
}
