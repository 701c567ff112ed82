/*
 * Fills a hire card's labels from a UnitInfo, taking the price from the gold of the unit's
 * creation condition.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumHireCard : MonoBehaviour
{
    private int curUnitID;
    private int curType;

    public Text typeName;
    public Text life;
    public Text attack;
    public Text armor;
    public Text spaceCost;
    public Text improvements;
    public Text speed;
    public Text PriceLabel;

    public void SetInfo(UnitInfo unit, int unitID)
    {
        this.curType = unit.unitType;
        this.curUnitID = unitID;

        typeName.text = unit._Name;
        life.text = unit.health.ToString();

        // Units with no melee damage show their ranged damage instead, so one label serves both
        // kinds of unit.
        if (unit.damage_melee > 0)
        {
            attack.text = string.Empty + unit.damage_melee;
        }
        else
        {
            attack.text = string.Empty + unit.damage_range;
        }


        ConditionInfo condition = BalanceController.Instance.getConditionInfo(unit.create_condition_id);

        armor.text = string.Empty + unit.armor_melee;
        spaceCost.text = unit.command_points.ToString();
        speed.text = unit.moving_speed.ToString();

        PriceLabel.text = condition.Gold.ToString();
    }
}
