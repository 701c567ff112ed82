/*
 * One commander card in the add panel: SetUnit stores the ID and fills the icon, name and a bonus
 * line (bonus type text plus amount) from the commander's static entry, and pressing passes the
 * stored ID to NewExpedition.SetToSlot with slot -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionCommanderAddSlot : ExpeditionUnitBase 
{
	[SerializeField]
	private Text unitInfo;

	[SerializeField]
	private ExpeditionAddCommander expeditionAdd;

	private int unitID;
	
	public override void SetUnit(int ID)
	{
		unitID = ID;
		StaticClasses.ExpeditionCommander commander = StaticData.Instance.Get.GetExpeditionCommander(ID);
		unitIco.sprite = ExpeditionController.Instance.GetCommanderIco (commander.rank_id);
		unitName.text = TextController.Instance.getText (ExpeditionController.GenerateCommanderLabel(unitID, commander.rank_id));
        unitInfo.text = MutableString.Start.Add(TextController.Instance.getText("CommanderBonus" + (int)commander.bonusType)).Add(" ").Add(commander.curBonusAmount).ToString();
	}

	public override void PressOnCard()
	{
		ExpeditionController.NewExpedition.SetToSlot (unitID, -1);
	}
}
