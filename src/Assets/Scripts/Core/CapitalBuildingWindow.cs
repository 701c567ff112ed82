/*
 * Drives the window for one capital building slot, showing its current and next level, upgrade
 * cost and time, command points, and the bonus cards the next level unlocks. OnEnable takes the
 * building type from CapitalMap and calls UpdateWindow, which is also run whenever the server
 * raises a capital update. UpdateWindow stores the placed building and its balance record in
 * ThisBuilding and CurrentBuilding, and later calls depend on them: UpdateTimerLeft, Build,
 * Upgrade and CheckBuildCondition. FixedUpdate refreshes the countdown about once per second.
 * Build and Upgrade both gate the server request on CheckBuildCondition, which reports failures
 * through message windows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CapitalBuildingWindow : MonoBehaviour {

/// <summary>
/// Set in Awake, so only the most recently awakened window is reachable here.
/// </summary>
public static CapitalBuildingWindow Instance;
public Text CurrentLevel;
public Text NextLevel;
public Text GoldLabel;
public Text TimerLeft;
public Text DescLabel;
public Text TimerLabel;
public Text CurrentCommandPoint;
public Text BonusCommandPoints;
public GameObject UpgradeButton;
public GameObject BuildButton;
public GameObject CommandPanel;
/// <summary>
/// Balance data for the building type, set by UpdateWindow; Build, Upgrade and CheckBuildCondition
/// do nothing useful until it is set.
/// </summary>
CapitalBuildingInfo CurrentBuilding;
/// <summary>
/// The placed instance at the current map place, or null when nothing is built there yet.
/// </summary>
CapitalBuilding ThisBuilding;

public int CurrentBuildID;
/// <summary>
/// Time in seconds taken from the first build condition of the next level.
/// </summary>
int NextLevelTime = 0;
/// <summary>
/// Time.time of the last countdown refresh, used by FixedUpdate to throttle updates to about once
/// per second.
/// </summary>
float LastTimerUpdate = 0;

//CARDS
public GameObject CardRoot;
public Image buildIco;
/// <summary>
/// Indexed by building ID minus one, so building 1 uses icons[0].
/// </summary>
public Sprite[] icons;
public List<BonusCard> BonusCards = new List<BonusCard>();

void Awake()
{
	Instance = this;
}

void Start () {
	// Subscribed once at start and never removed here, so the window re-renders on every capital
	// update while it exists.
	ServerController.OnCapitalUpdate += UpdateWindow;
}

void OnEnable()
{
	CurrentBuildID = CapitalMap.CurrentBuildingID;
	// Needs CurrentBuildID of at least 1 and within the icons array, or this throws.
	buildIco.sprite = icons[CurrentBuildID - 1];
	//show current level
	//show next level info
	UpdateWindow();
}

void FixedUpdate () 
{
	if ((Time.time - LastTimerUpdate)>1) 
	{
		LastTimerUpdate = Time.time;
		UpdateTimerLeft();
	}
}

public void UpdateWindow()
{
	// An ID of zero or less leaves the whole window unchanged.
	if (CurrentBuildID > 0) 
	{
		// Also publishes the looked-up building to CapitalController as the building being acted
		// on.
		CapitalController.Instance.currentActionBuilding = ThisBuilding = CapitalController.Instance.GetBuilding(CurrentBuildID, CapitalMap.CurrentPlaceID);

		int current_level = 0;
		if (ThisBuilding != null) 
		{
			current_level = ThisBuilding.Level;
		}

		// Level 0 means nothing is built yet, so only Build is offered; any higher level offers
		// Upgrade.
		if (current_level > 0) 
		{
			BuildButton.SetActive(false);
			UpgradeButton.SetActive(true);
		} else 
		{
			BuildButton.SetActive(true);
			UpgradeButton.SetActive(false);
		}

		Debug.Log(CurrentBuildID);
		CapitalBuildingInfo building = BalanceController.Instance.GetCapitalBuilding(CurrentBuildID);
		CurrentBuilding = building;

		int next_level = current_level + 1;
		CapitalBuildingLevel next_level_info = building.GetLevelInfo(next_level);


		DescLabel.text = TextController.Instance.getText(building._Description, false);
		MainPanel.Instance.WindowTitle.text = TextController.Instance.getText(building._Name, false);

		// For level 0 this may return null, and then the current command value stays at "0".
		CapitalBuildingLevel current_info = building.GetLevelInfo(current_level);


		CurrentCommandPoint.text = "0";
		BonusCommandPoints.text = string.Empty;

		int commandNow = 0;
		int commandNext = 0;

		if(current_info != null)
		{
			CapitalBuildingStat command_now = current_info.GetStat(9);
			if(command_now != null)
			{
				CurrentCommandPoint.text = string.Empty + command_now.Value;
				commandNow = command_now.Value;
				Debug.Log("cmd now:" + command_now.Value);
			}
		}

		if(next_level_info != null)
		{
			CapitalBuildingStat command_next = next_level_info.GetStat(9);
			// The bonus is the difference between levels: a current stat of 10 and a next stat of
			// 15 show "+5".
			if(command_next != null && command_next.Value > 0)
			{
				int ofssetCommad = command_next.Value - commandNow;
				BonusCommandPoints.text = "+" + ofssetCommad;
				commandNext = ofssetCommad;
			}
		}

		// The panel hides only when both the current value and the bonus add up to zero.
		if(commandNext + commandNow == 0)
		{
			CommandPanel.SetActive(false);
		}else
		{
			CommandPanel.SetActive(true);
		}

		if (next_level_info != null) 
		{
			// Only the first non-zero of the five condition slots fills the cost, level and time
			// labels; if every slot is zero, the labels keep what they last showed.
			for (int i = 0; i < 5; i++) 
			{
				int condition_id = next_level_info.BuildConditionID[i];
				if (condition_id > 0) 
				{
					ConditionInfo condition = BalanceController.Instance.getConditionInfo(condition_id);
					Debug.Log(condition.Gold);
					Debug.Log(condition.Provision);
					GoldLabel.text = string.Empty + condition.Gold;
					CurrentLevel.text = string.Empty + current_level;
					NextLevel.text = string.Empty + next_level;
					string time_row = MainController.SecondsToTimer(condition.Time, true);
					NextLevelTime = condition.Time;
					TimerLabel.text = time_row;
					break;
				}
			}
		}

		UpdateTimerLeft();

		// The card set shown depends on the building type; each barrack type maps to its own
		// inclusive range of unit IDs.
		if (ThisBuilding != null) {
			if (ThisBuilding.BuildingID == 11) //alchemist
			{
				UpdateCardsAlchemy();
			} else if (ThisBuilding.BuildingID == 9) //Academyd
			{
				UpdateCardAcademy();
			} else if (ThisBuilding.BuildingID == 2)//barrack 1
			{
				UpdateCardBarrack(1,8);
			} else if (ThisBuilding.BuildingID == 7) //barrack 2
			{
				UpdateCardBarrack(9,16);
			} else if (ThisBuilding.BuildingID == 6) //barrack 3
			{
				UpdateCardBarrack(17,24);
			}
			else if (ThisBuilding.BuildingID == 8) //barrack 4
			{
				UpdateCardBarrack(25,29);
			} else 
			{
				HideUpgrades();
			}
		}else 
		{
			HideUpgrades ();
		}
	}
}
void HideUpgrades()
{
	// Passing true includes inactive cards, so cards hidden earlier can be reused.
	BonusCard[] cards = CardRoot.transform.GetComponentsInChildren<BonusCard>(true);
	foreach (BonusCard card in cards) 
	{
		card.gameObject.SetActive (false);
	}
}
/// <summary>
/// Shows units in the inclusive ID range whose unlock condition requires exactly the next level of
/// the building that condition names. These are the units that upgrade would unlock. The matches
/// fill the cards in order, and any leftover cards are hidden.
/// </summary>
void UpdateCardBarrack(int unit_min, int unit_max)
{
	BonusCard[] cards = CardRoot.transform.GetComponentsInChildren<BonusCard>(true);
	List<UnitInfo> available_units = new List<UnitInfo>();
	for(int id = unit_min; id <= unit_max; id++)
	{
		UnitInfo unit = BalanceController.Instance.GetUnitInfo(id);
		ConditionInfo unlock_condition = BalanceController.Instance.getConditionInfo(unit.unlock_condition_id);
		CapitalBuilding building = CapitalController.Instance.GetBuilding(unlock_condition.CapitalBuildingID);
		if(building != null)
		{
			int next_level = building.Level + 1;
			if(next_level == unlock_condition.CapitalBuildingLevel)
			{
				available_units.Add(unit);
			}
		}
		
	}

	int cardIndex = 0;
	foreach(BonusCard card in cards)
	{
		if(cardIndex < available_units.Count)
		{
			UnitInfo unit = available_units[cardIndex];
			int level = unit.level;
			Sprite unit_icon = Storage.Instance.GetUnitIconByID(unit.ID);
			
			card.SetScale(0.9f);
			card.SetInfo(level,string.Empty, unit_icon);
			card.gameObject.SetActive(true);
		}else 
		{
			card.gameObject.SetActive(false);
		}
		
		cardIndex ++;
	}
}
/// <summary>
/// Scans unit IDs 1 to 29 and looks up each unit's next level. It keeps those whose upgrade
/// condition requires exactly the next level of the named building, then fills the cards in order
/// the same way the barrack cards do.
/// </summary>
void UpdateCardAcademy()
{
	BonusCard[] cards = CardRoot.transform.GetComponentsInChildren<BonusCard>(true);
	List<UnitInfo.UnitLevelInfo> available_units = new List<UnitInfo.UnitLevelInfo>();
	for(int unitID = 1; unitID <= 29; unitID ++)
	{
		UnitInfo unitInfo = BalanceController.Instance.GetUnitInfo(unitID);
		UnitInfo.UnitLevelInfo next_unitInfo = unitInfo.GetUnitLevel(unitInfo.level + 1);
		ConditionInfo unlock_condition = BalanceController.Instance.getConditionInfo(next_unitInfo.upgrade_condition_id);
		CapitalBuilding building = CapitalController.Instance.GetBuilding(unlock_condition.CapitalBuildingID);
		if(building != null)
		{
			int next_level = building.Level + 1;
			if(next_level == unlock_condition.CapitalBuildingLevel)
			{
				available_units.Add(next_unitInfo);
			}
		}
	}
	LogController.Log("unit count:" + available_units.Count, LogController.LogType.Info);
	int cardIndex = 0;
	foreach(BonusCard card in cards)
	{
		if(cardIndex < available_units.Count)
		{
			UnitInfo.UnitLevelInfo unit = available_units[cardIndex];
			int level = unit.Level;
			Sprite unit_icon = Storage.Instance.GetUnitIconByID(unit.UnitID);

			card.SetScale(0.9f);
			card.SetInfo(level,string.Empty, unit_icon);
			card.gameObject.SetActive(true);
		}else 
		{
			card.gameObject.SetActive(false);
		}
		
		cardIndex ++;
	}
}
/// <summary>
/// Each card carries its own branch ID. It shows the branch upgrade tied to the alchemist's next
/// level, numbered by its one-based index in the branch, and is hidden when there is no branch or
/// no such upgrade.
/// </summary>
void UpdateCardsAlchemy()
{
	BonusCard[] cards = CardRoot.transform.GetComponentsInChildren<BonusCard>(true);
	foreach(BonusCard card in cards)
	{
		GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(card.ID);
		if(branch != null)
		{
			GeneralUpgrade currentUpgrade = branch.GetUpgradeForAlchemistLevel(ThisBuilding.Level + 1);
			if(currentUpgrade != null)
			{
				string branchName = TextController.Instance.getText("science.name."+branch.ID, false);
				Sprite icon = Storage.Instance.GetAlchemistIcon(currentUpgrade.ID);
				int level = branch.GetUpgradeIndex(currentUpgrade.ID) + 1;
				card.SetScale(0.7f);
				card.SetInfo(level, branchName, icon);
				card.gameObject.SetActive(true);
			}else{
				card.gameObject.SetActive(false);
			}
		}else 
		{
			card.gameObject.SetActive(false);
		}
	}
}
/// <summary>
/// UpgradeTime is compared with server time as an end timestamp: an end of 1000 with a server time
/// of 940 shows 60 seconds. A zero or past end hides the label.
/// </summary>
public void UpdateTimerLeft()
{
	// With no placed building the label is left as it is.
	if (ThisBuilding != null) 
	{
		int fullTime = ThisBuilding.UpgradeTime;
		int endTime = fullTime;
		int currentTime = TimeController.ServerTime;
		int timerLeft = endTime - currentTime;
		if (timerLeft < 0) 
		{
			timerLeft = 0;
		}
		if (timerLeft > 0) 
		{
			string timerValue = MainController.SecondsToTimer(timerLeft, true);
			TimerLeft.text = timerValue;
			TimerLeft.gameObject.SetActive(true);
		} else 
		{
			TimerLeft.gameObject.SetActive(false);
		}
	}
}
public void Close()
{
	// Reports a cancel to both the build and upgrade tutorial steps before closing.
	AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.BUILD_CAPITAL, 3,AdditionalTutor.CHECK_TYPE.CANCEL);
	AdditionalTutor.Instance.Get.TutorailStep(AdditionalTutor.UPGRADE_CAPITAL, 3,AdditionalTutor.CHECK_TYPE.CANCEL);
	Interface.Instance.CloseCapitalBuild();
}
public void Build()
{
	// A new building always starts at level 1. Builder availability is checked here first so the
	// limit warning appears before any other condition.
	if (CurrentBuilding != null) {
		int result;
		if(BuilderController.IsHaveAvailBuilders){
			if (CheckBuildCondition(1, true, out result)) {
				ServerController.Instance.StartCapitalBuilding(CurrentBuilding.ID, CapitalMap.CurrentPlaceID);
				Close(); //close window
			}
		} else 
		{
			BuilderController.ShowBuilderLimitWarning();
		}

	}
}
public void Upgrade()
{
	if (CurrentBuilding != null && ThisBuilding != null) {
		int result;
		int next_level = ThisBuilding.Level + 1;
		if (CheckBuildCondition(next_level, false, out result)) {
			ServerController.Instance.UpgradeCapitalBuilding(ThisBuilding.DynamicID);
			// For building 1, every third level (3, 6, 9 and so on) also triggers the rate prompt.
			if(ThisBuilding.BuildingID == 1 && next_level%3 == 0)
			{
				GameServiceController._instance.CheckRateUs();
			}
			Close(); //close window
			LogController.Log("Upgrade to server", LogController.LogType.Info);
		} else {
			LogController.Log("Show message window", LogController.LogType.Info);
		}
	}
}

/// <summary>
/// Walks the up to five build conditions for the requested level. Each non-zero condition needs the
/// prerequisite building at its level, any required common science learned, and enough resources.
/// When creating, a non-unique building must also be under its limit. On failure it returns false
/// and sets result: 1 for resources, 2 for a missing building, 3 for missing science, 4 for the
/// building limit. Codes 2 and 4 show a message window. A missing level record returns false with
/// result 0.
/// </summary>
public bool CheckBuildCondition(int buildLevel, bool is_create, out int result)
{
	CapitalBuildingLevel building_level = CurrentBuilding.GetLevelInfo(buildLevel);
	result = 0;
	if (building_level == null)
	{
		return false;
	}

	for (int i = 0; i < 5; i++) 
	{
		if (building_level.BuildConditionID [i] > 0) 
		{
			Debug.Log("Condition:" + i + "="+building_level.BuildConditionID [i]);
			ConditionInfo condition = BalanceController.Instance.getConditionInfo (building_level.BuildConditionID [i]);
			if(condition != null)
			{
				// A condition with no building ID or no level needs no prerequisite building.
				if (condition.CapitalBuildingID <= 0 || condition.CapitalBuildingLevel <= 0 || CapitalController.Instance.HasBuilding(condition.CapitalBuildingID, condition.CapitalBuildingLevel)) 
				{
					bool is_science = false;
					if(condition.ScienceCommonID > 0) 
					{
						if(BalanceController.Instance.isCommonUpgradeIsLearned(condition.ScienceCommonID)) 
						{
							is_science = true;
						}
					}else 
					{
						is_science = true;
					}
					if (is_science) 
					{
						if (Interface.Instance.HasEnoughRes (condition)) 
						{
							if (is_create) 
							{
								//Check capital limit for this building
								bool need_capital_unlock = false;
								int building_count = 0;
								if(!CapitalController.Instance.IsUniqueBuilding(CurrentBuilding.ID))
								{
									building_count = CapitalController.Instance.GetBuildingCount(CurrentBuilding.ID);
									int building_limit = CurrentBuilding.GetCurrentBuildingLimit(); //limit for current capital level
									// Reaching the limit, not only going past it, blocks creation,
									// and the warning shows the city hall level that would raise
									// it.
									if(building_count >= building_limit)
									{
										need_capital_unlock = true;
									}
								}

								if(need_capital_unlock)
								{
									Debug.Log("Need more capital level");
									CapitalBuilding capital = CapitalController.Instance.GetBuilding(1);
									int need_capital_level = CurrentBuilding.GetCityHallCondition(building_count);
									NeedBuildingWindow warning = (NeedBuildingWindow)Interface.Instance.GetMessageWindow(4);
									warning.AutoHide = false;
									warning.UpdateCapitalLimit(need_capital_level);
									Interface.Instance.ShowMessageWindow(warning);
									result = 4;
									return false;
								}

								result = 0;
							} else 
							{//must skip for upgrade
								result = 0;
							}
						} else {
							LogController.Log("Need more resources", LogController.LogType.Info);
							result = 1;
							return false;
						}	
					}else 
					{
						result = 3;
						// The break stops the scan at the first unmet prerequisite, so the later
						// conditions are not checked.
						break;
					}
				} else 
				{
					result = 2;
					break;
				}
			}
			
		}
	}
	
	// Codes 2 and 3 share one warning that lists what this building level still needs.
	if (result == 2 || result == 3) {
		//Need more capital building
		Debug.Log("Need to build other building");
		NeedBuildingWindow warning = (NeedBuildingWindow)Interface.Instance.GetMessageWindow(4);
		warning.AutoHide = false;
		warning.UpdateNeedList(CurrentBuilding.ID, buildLevel);
		Interface.Instance.ShowMessageWindow(warning);
		return false;
	}

	// Checked after all conditions pass, so it also gates Upgrade.
	if(!BuilderController.IsHaveAvailBuilders)
	{
		BuilderController.ShowBuilderLimitWarning();
		return false;
	}

	return true;
}
}
