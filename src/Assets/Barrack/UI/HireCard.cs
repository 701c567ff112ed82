/*
 * Fills a barrack unit card with the unit's current stats and the gain each stat would get at the
 * next level. It also shows squad size, ammunition, level, hire time and price, and passes the
 * hire button on to the barrack window. SetInfo is the entry point: it stores the type and ID,
 * sets the name and calls UpdateMainInfo for the stat rows. It then reads the level's create
 * condition for the time and price. PressHire uses curUnitID, so SetInfo must run before the
 * button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using Kingdoms;

public class HireCard : MonoBehaviour {
	public Text typeName;
	public Text time;
	public Text life;
	public Text lifeBonus;
	public Text attack;
	public Text attackBonus;
	public Text armor;
	public Text armorBonus;
	public Text armorRange;
	public Text armorRangeBonus;
	public Text attackRange;
	public Text attackRangeBonus;
	public Text CountInSquad;
	public Text ShootCount;
	public Text LevelLabel;
	public Text PriceLabel;
	public int curUnitID;
	public int curType;
	private string[] typesName = {"Infantry",
								  "Shooter", "Cavalry",
								  "Cannon"};
	
	/// <summary>
	/// Each bonus is the next level's base value minus the current one; for example, health 100 at
	/// this level and 120 at the next passes 20 with a '+' to SetIfNotZero. At the last level every
	/// bonus stays 0. The shown totals come from the unit's GetTotal methods, not from the level
	/// table.
	/// </summary>
	public void UpdateMainInfo(UnitInfo unit) {
		UnitInfo.UnitLevelInfo currentInfo = unit.GetUnitLevel(unit.level);
		UnitInfo.UnitLevelInfo nextInfo = unit.GetUnitLevel(unit.level + 1);
		bool isLastLevel = unit.IsLastLevel();

		life.text = unit.GetTotalHealth().ToString();
		int lifeB = 0;
		if (!isLastLevel) {
			lifeB = nextInfo.health - currentInfo.health;
		}
		lifeBonus.text = TextController.SetIfNotZero('+', lifeB);

		attack.text = unit.GetTotalDamageMelee().ToString();
		attackRange.text = unit.GetTotalDamageRange().ToString();
		int attackB = 0;
		int attackRangeB = 0;
		if (!isLastLevel) {
			attackB = nextInfo.damage_melee - currentInfo.damage_melee;
			attackRangeB = nextInfo.damage_range - currentInfo.damage_range;
		}
		attackBonus.text = TextController.SetIfNotZero('+', attackB);
		attackRangeBonus.text = TextController.SetIfNotZero('+', attackRangeB);

		armor.text = unit.GetTotalArmorMelee().ToString();
		int armorB = 0;
		int armorRangeB = 0;
		if (!isLastLevel) {
			armorB = nextInfo.armor_melee - currentInfo.armor_melee;
			armorRangeB = nextInfo.armor_range - currentInfo.armor_range;
		}
		armorBonus.text = TextController.SetIfNotZero('+', armorB);
		armorRange.text = unit.GetTotalArmorRange().ToString();
		armorRangeBonus.text = TextController.SetIfNotZero('+', armorRangeB);

		CountInSquad.text = unit.squad_units_count.ToString();
		ShootCount.text = unit.ammunition.ToString();
		LevelLabel.text = unit.level.ToString();
	}
	
	public virtual void SetInfo(UnitInfo unit, int unitID, bool upgrade_card) {
		curType = unit.unitType;
		curUnitID = unitID;
		typeName.text = TextController.Instance.getText(unit._Name);
		
		UnitInfo.UnitLevelInfo level = unit.GetUnitLevel(unit.level);

		UpdateMainInfo(unit);
		
		ConditionInfo cond = BalanceController.Instance.getConditionInfo(level.create_condition_id);
		if (cond != null) {
			string ss = TextController.Instance.getText("Sec");
			GeneralScienceBranch generalBranch = BalanceController.Instance.GetGeneralBranch(3);
			float ust = generalBranch.GetTotalUpgradeEffect(19);
			// The multiplier is clamped between 0 and 1: an effect of 0.25 on a 60-second
			// condition gives 45, and any effect of 1 or more gives 0.
			float t_change = Mathf.Clamp(1f - ust, 0f, 1f);
			float time_m_bonus = cond.Time * t_change;
			time.text = Mathf.RoundToInt(time_m_bonus) + ss;
			PriceLabel.text = cond.Provision.ToString();
		} else {
			LogController.Log("Condition null");
		}
	}
	
	public void SetPrice(int price) {
		PriceLabel.text = price.ToString();
	}
	
	public void PressHire() {
		BarrackWindow.Instance.PressHire(curUnitID);
	}
}
