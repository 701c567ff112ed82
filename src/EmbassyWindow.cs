/*
 * Builds a Unity UI window with two rows of hire cards and a right panel that shows one selected
 * premium unit with a large icon. Start creates the cards once and sets Loaded, so later OnEnable
 * calls only refresh card types and reset the selection to premium unit 1. SelectCard replaces the
 * selection and redraws the panel. PressHire checks the unit's gold and provision cost against the
 * player before sending the hire request to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EmbassyWindow : MonoBehaviour
{
	public GameObject EmbassyCardPrefab;
	List<EmbassyCard> HireCardList = new List<EmbassyCard>();
	List<EmbassyCard> HireCardListBottom = new List<EmbassyCard>();

	Vector3 CardInitPos = new Vector3(-283.47f, 81.2f, 0f);
	Vector3 CardInitPos2 = new Vector3(-283.47f, 102.6f, 0f);
	float offsetX = 130f;
	float offsetY = 90f;
	public GameObject HireListRoot;
	public GameObject HireListRoot2;
	int columnCount = 3;
	int rowCount = 1;

	public PremiumHireCard RightPanelCard;

	public static EmbassyWindow Instance;

	public Text TitleLabel;

	/// <summary>
	/// Base offset for the icon index: unit ID 1 maps to icon 5, ID 2 to icon 6.
	/// </summary>
	int SelectedType = 5;

	UnitInfo SelectedUnit;

	public Image BigIcon;

	public Text TimerLabel;

	bool Loaded;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		LoadCards();
		SelectedUnit = BalanceController.Instance.GetPremiumUnit(1);
		UpdateRightPanel();
	}

	void OnEnable()
	{
		// On first activation OnEnable runs before Start, so this guard skips refreshing cards
		// that do not exist yet.
		if (Loaded)
		{
			UpdateCards();
			SelectedUnit = BalanceController.Instance.GetPremiumUnit(1);
			UpdateRightPanel();
		}
	}

	void LoadCards()
	{
		// With one row of three columns, cards sit at x = -283.47, -153.47 and -23.47.
		Vector3 Pos = CardInitPos;
		int id = 1;
		for (int i = 0; i < rowCount; i++)
		{
			for (int j = 0; j < columnCount; j++)
			{
				GameObject Card = Instantiate(EmbassyCardPrefab, Pos, Quaternion.identity);
				Card.transform.SetParent(HireListRoot.transform);
				Card.transform.localScale = EmbassyCardPrefab.transform.localScale;
				Card.transform.localPosition = Pos;
				EmbassyCard CurrentCard = Card.GetComponent<EmbassyCard>();
				CurrentCard.ID = id;
				HireCardList.Add(CurrentCard);
				Pos.x += offsetX;

				id++;
			}
			Pos.y -= offsetY;
			Pos.x = CardInitPos.x;

		}

		//bottom
		Pos = CardInitPos2;
		// IDs restart at 1, so both rows carry IDs 1 to 3.
		id = 1;
		for (int i = 0; i < rowCount; i++)
		{
			for (int j = 0; j < columnCount; j++)
			{
				GameObject Card = Instantiate(EmbassyCardPrefab, Pos, Quaternion.identity);
				Card.transform.SetParent(HireListRoot2.transform);
				Card.transform.localScale = EmbassyCardPrefab.transform.localScale;
				Card.transform.localPosition = Pos;
				EmbassyCard CurrentCard = Card.GetComponent<EmbassyCard>();
				CurrentCard.ID = id;
				HireCardListBottom.Add(CurrentCard);
				Pos.x += offsetX;
				id++;
			}
			Pos.y -= offsetY;
			Pos.x = CardInitPos.x;
		}

		// Loaded is set only after the cards are created and typed, which opens the OnEnable
		// refresh path.
		UpdateCards();
		Loaded = true;
	}

	void UpdateCards()
	{
		// Both rows get unit types 5, 6 and 7 in creation order.
		int counter = 5;
		foreach (EmbassyCard person in HireCardList)
		{
			person.SetUnitType(counter++);
			person.UpdateInfo();
		}

		counter = 5;
		foreach (EmbassyCard person in HireCardListBottom)
		{
			person.SetUnitType(counter++);
			person.UpdateInfo();
		}
	}

	void UpdateRightPanel()
	{
		if (SelectedUnit != null)
		{
			RightPanelCard.SetInfo(SelectedUnit, SelectedUnit.ID);
			UpdateProfileInfo();
		}
	}

	public void PressHire()
	{
		LogController.Log("Hire Legioner", LogController.LogType.Info);
		ConditionInfo cond = BalanceController.Instance.getConditionInfo(SelectedUnit.create_condition_id);
		// Resources are only compared here; this method sends the request and changes no player
		// values.
		if (cond.Gold <= Player.Gold && cond.Provision <= Player.Provision)
		{
			ServerController.Instance.startPremiumHire(SelectedUnit.unitType);
		}
		else
		{
			LogController.Log("Need more resources", LogController.LogType.Info);
		}
	}

	public void SelectCard(UnitInfo CurrentUnit)
	{
		LogController.Log("Select Card:" + CurrentUnit.ID, LogController.LogType.Info);
		SelectedUnit = CurrentUnit;
		UpdateRightPanel();
	}

	void UpdateProfileInfo()
	{
		// Uses the same offset as SelectedType, so the icon follows the selected unit's ID.
		BigIcon.sprite = Storage.Instance.getUnitIco(SelectedType + SelectedUnit.ID - 1, false);
		BigIcon.SetNativeSize();
	}

	public void Close()
	{
		Interface.Instance.CloseEmbassyWindow();
	}

	/// <summary>
	/// Does the same as Close.
	/// </summary>
	public void Back()
	{
		Interface.Instance.CloseEmbassyWindow();
	}
}
