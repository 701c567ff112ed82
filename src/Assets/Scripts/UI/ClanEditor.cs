/*
 * Drives the clan create and edit form. Awake fills the join-type and country selectors once.
 * OnEnable fills the fields either from ClanController, when a clan exists, or with placeholder
 * texts. The end-of-input callbacks validate the name and description, mark each field's
 * background, and store only accepted text in Name and Desc. Save (leader only) and Create
 * re-validate those stored values through ParseInput, which also reads minimum level, country and
 * join type from the widgets, then call ServerController and close the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ClanEditor : MonoBehaviour
{
	public InputField NameField;
	public InputField DescField;
	public InputField MinLevelField;
	public SelectField JoinTypeField;
	public SelectField CountryField;

	public GameObject SaveButton;
	public GameObject CreateButton;

	public Image ClanCountryIcon;

	public Sprite CorrectSprite;
	public Sprite IncorrectSprite;
	public Sprite NeutralSprite;

	public Image NameBack;
	public Image DescBack;
	public Text AvailableName;
	public Text AvailableDesc;
	private int JoinType = 0;
	private string Name;
	private string Desc;
	private int Country = 0;
	private int MinLevel = 0;

	/// <summary>
	/// Name and description limits appear to the player in the "available" labels; MinChars is the
	/// minimum passed to TextController.CheckValidInput.
	/// </summary>
	private const int MaxNameChars = 20;
	private const int MaxDescChars = 76;
	private const int MinChars = 3;
	// Use this for initialization
	void Awake ()
	{
		LoadFields();
	}

	/// <summary>
	/// Join-type keys 1 to 3 match the Label_JoinType1 to Label_JoinType3 texts. Country keys come
	/// from Storage, and their values are text keys translated here.
	/// </summary>
	private void LoadFields()
	{
		String names = TextController.Instance.getText("Label_JoinType1");
		JoinTypeField.AddValue(1, names);

		String types = TextController.Instance.getText("Label_JoinType2");	
		JoinTypeField.AddValue(2, types);

		String banners = TextController.Instance.getText("Label_JoinType3");
		JoinTypeField.AddValue(3, banners);

		Dictionary<int,string> countries = Storage.Instance.CountryDictionary;
		foreach(KeyValuePair<int,string> kvp in countries)
		{
			CountryField.AddValue(kvp.Key, TextController.Instance.getText(kvp.Value));
		}
	}

	void OnEnable()
	{
		UpdateWindow();

		// Both validity markers start neutral each time the window opens.
		SetStatus(0,NameBack);
		SetStatus(0,DescBack);

		// The name is locked for an existing clan; Save sends only description, join type, minimum
		// level and country.
		if(ClanController.Instance.ClanID != 0)
		{
			NameField.interactable = false;
		}
		else
		{
			NameField.interactable = true;
		}
	}

	public void PlusLevel()
	{
		string level_str = MinLevelField.text;
		int level_int = 0;
		// Unparsable text counts as 0, so an empty field becomes "1".
		int.TryParse(level_str,out level_int);
		level_int++;
		MinLevelField.text = level_int.ToString();
	}
	
	public void MinusLevel()
	{
		string level_str = MinLevelField.text;
		int level_int = 0;
		int.TryParse(level_str,out level_int);
		level_int--;
		// Clamped at zero, so "0" stays "0".
		if(level_int < 0)
		{
			level_int = 0;
		}
		MinLevelField.text = level_int.ToString();
	}


	private void UpdateWindow()
	{
		//------update buttons
		if(!ClanController.Joined)
		{
			CreateButton.SetActive(true);
			SaveButton.SetActive(false);
		}
		else
		{
			SaveButton.SetActive(true);
			CreateButton.SetActive(false);
		}
		//-------update fields
		if(ClanController.Instance.ClanID > 0)
		{
			// Name and Desc are seeded from the existing clan, so Save can pass validation without
			// any new typing.
			NameField.text = Name = ClanController.Instance.ClanName;
			DescField.text =  TextController.Instance.getText(TextController.ApplyRTL(ClanController.Instance.Description), DescField);
			Desc = ClanController.Instance.Description;
			LogController.Log(Desc, LogController.LogType.Info);
			MinLevelField.text = ClanController.Instance.MinGlory.ToString();
			JoinTypeField.SetCurrentKey(ClanController.Instance.JoinType);
		}
		else
		{
			NameField.text = TextController.Instance.getText("Clan_Name");
			DescField.text = TextController.Instance.getText("Clan_Desc", DescField);
			MinLevelField.text = this.MinLevel.ToString();
			JoinTypeField.SetCurrentKey(1);
		}
		// The initial 2 is always replaced: country 0 means a new clan and uses the app language,
		// otherwise the clan's own country is used.
		int countryID = 2;
		if(ClanController.Instance.CountryID == 0)//if new clan use app lang
		{
			countryID = MainController.CurrentLanguage;
		}
		else
		{
			countryID = ClanController.Instance.CountryID;
		}
		CountryField.SetCurrentKey(countryID);
		Sprite icon = Storage.Instance.GetLanguageIcon(countryID);
		// The previous icon is kept when no sprite exists for the id.
		if(icon != null)
		{
			ClanCountryIcon.sprite = icon;
		}

		//" Available 20 signs";
		String Label_available = TextController.Instance.getText("Label_Available");
		Label_available = Label_available.ToLower();
		
		String Label_signs = TextController.Instance.getText("Label_Signs");
		Label_signs = Label_signs.ToLower();
		
		// Builds text such as the lowercased Label_Available, then 20, then the lowercased
		// Label_Signs.
		AvailableName.text = Label_available + " " + ClanEditor.MaxNameChars + " "  + Label_signs;

		AvailableDesc.text = Label_available + " " + ClanEditor.MaxDescChars + " "  + Label_signs;
	}
	
	public void CloseWindow()
	{
		Interface.Instance.CloseClanEditWindow();
		// The clan window is reopened only for a player already in a clan.
		if(ClanController.Instance.ClanID > 0)
		{
			Interface.Instance.OpenClanWindow();
		}
	}
	
	public void Save()
	{
		// Only rank 4 (leader) may edit.
		if(ClanController.CurrentRank == 4)
		{
			if(ParseInput())
			{
				ServerController.Instance.EditClan(Desc, JoinType, MinLevel, Country);
				CloseWindow();
			}
			else
			{
				LogController.Log("Not correct clan info", LogController.LogType.Info);
				Interface.Instance.ShowMessageWindow(1,TextController.Instance.getText("msg.clan.10"));
			}
		}
		else
		{
			LogController.Log("You have no right to edit clan", LogController.LogType.Info);
			Interface.Instance.ShowMessageWindow(1,TextController.Instance.getText("msg.clan.9"));
		}
	}
	
	public void Create()
	{
		// The && short-circuits, so ParseInput and its warnings run only when the player has
		// enough gold.
		if(Interface.Instance.HasEnoughRes(BalanceController.ClanCreatePrice,ResourceType.Gold) && ParseInput())
		{
			ServerController.Instance.CreateClan(Name, Desc, JoinType, MinLevel, Country);
			CloseWindow();
		}
	}
	
	/// <summary>
	/// Code 1 shows msg.edit.1 and any other code shows msg.edit.2; nothing is shown when isShow is
	/// false.
	/// </summary>
	public void ShowWarning(int code, bool isShow)
	{
		if(isShow)
		{
			//show interface
			Interface.Instance.ShowMessageWindow(1, code == 1 ? "msg.edit.1" : "msg.edit.2");
		}
	}
	
	
	
	private bool CheckMessage(string message, Image field, bool show_message)
	{
		bool isOK = true;
		int error_code = 0;
		// Null or empty text fails with code 1. Otherwise any nonzero code from CheckValidInput
		// fails. The marker sprite is updated in every case.
		if(!string.IsNullOrEmpty(message))
		{
			error_code = TextController.CheckValidInput(message, MinChars);
			if(error_code != 0)
			{
				ShowWarning(error_code, show_message);
				isOK = false;
			}
		}
		else
		{
			ShowWarning(1, show_message);
			isOK = false;
		}
		SetStatus(isOK ? 1 : -1, field);
		return isOK;
	}

	/// <summary>
	/// The sign picks the sprite: negative is incorrect, positive is correct, zero is neutral.
	/// </summary>
	private void SetStatus(int value, Image field)
	{
		if(value < 0)
		{
			field.sprite = IncorrectSprite;
		}
		else if(value > 0)
		{
			field.sprite = CorrectSprite;
		}
		else
		{
			field.sprite = NeutralSprite;
		}
	}

	public void FinishNameInput(string message)
	{
		// The field shows the RTL-adjusted text, but validation and the stored Name use the raw
		// message. Warnings are suppressed, so only the marker changes while typing.
		NameField.text = TextController.ApplyRTL(message);
		bool isOK = false;
		isOK = CheckMessage(message, NameBack, false);

		if(isOK)
		{
			Name = message;
		}
	}
	
	public void FinishDescInput(string message)
	{
		// As with the name, the displayed text is transformed while the raw message is validated
		// and stored.
		DescField.text = TextController.Instance.getText(message,DescField.textComponent);
		bool isOK = false;
		isOK = CheckMessage(message, DescBack, false);
		
		if(isOK)
		{
			Desc = message;
		}
	}

	public bool ParseInput()
	{
		bool result = true;
		result = CheckMessage(Name, NameBack, true);
		// Desc is evaluated before && result, so both markers and warnings update even when the
		// name has already failed.
		result = CheckMessage(Desc, DescBack, true) && result;
		
		// A failed parse sets MinLevel to 0.
		int.TryParse(MinLevelField.text, out MinLevel);
		Country = CountryField.GetCurrentKey();
		JoinType = JoinTypeField.GetCurrentKey();
		
		return result;
	}
}
