/*
 * Holds upgrade ID fields and a bonus list, with lookups returning the first matching bonus value
 * or the first bonus.
 */
using System.Collections.Generic;

public class WarUpgrade
{
	public int UpgradeID;
	public int UnlockConditionID;
	public int UpgradeConditionID;

	public List<WarUpgradeBonus> BonusList=new List<WarUpgradeBonus>();

	public float GetBonusOfType(int bonus_id)
	{
		foreach(WarUpgradeBonus t in BonusList)
		{
			if(t.StaticID==bonus_id)
			{
				return t.Value;
			}
		}
		// Also 0 when the list is empty or nothing matches.
		return 0;
	}

	public WarUpgradeBonus GetFirstBonus()
	{
		if(BonusList.Count>0)
		{
			return BonusList[0];
		}
		return null;
	}
}

public class WarUpgradeBonus
{
	public int DynamicID;
	public int StaticID;
	public float Value;
}
