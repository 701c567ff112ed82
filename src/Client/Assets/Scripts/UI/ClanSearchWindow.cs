/*
 * Clan search panel. Open sends an unfiltered ClanSearch. Search reads seven numeric filter
 * fields, keeping defaults for empty, invalid or negative input, adds the chosen join type and
 * country, and sends a filtered ClanSearch. Results come back through
 * ClanController.OnSearchUpdate to OnSearchReceive, which redraws five content groups and resets
 * the scroll. The type and country dropdowns toggle their open flags and close themselves 0.1
 * after a selection through Invoke.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClanSearchWindow : ListWindow
{
	public ScrollContentFitter scrollFitter;

	public static Singleton<ClanSearchWindow>Instance = new Singleton<ClanSearchWindow>();

	public InputField LevelMin;
	public InputField LevelMax;
	public InputField MembersMin;
	public InputField MemberMax;
	public InputField ConditionalLevelField;
	public InputField MinGlory;
	public InputField MaxGlory;

	//------
	private int CountryCode = 0;
	public bool CountryActive = false;
	public bool TypesActive = false;

	private string CurrentCountry;
	private string ClanTypeText;

	public Text CountryLabel;
	public Text TypeLabel;

	private JoinType ClanType;
	public GameObject CountryListObject;

	public TextList TypesList;
	
	/// <summary>
	/// Defaults sent for any filter field left empty, invalid or negative.
	/// </summary>
	private int min_level_init = 1;
	private int max_level_init = 10;
	private int min_members_init = 1;
	private int max_members_init = 20;

	private int min_glory_init = 0;
	private int max_glory_init = 1000;
	private int level_init = 0;

	public GameObject ClanButton;
	public GameObject CreateClanButton;

	public List<ClanListUpdateGroup> ContentGroups = new List<ClanListUpdateGroup>();

	public bool AllowSelect = true;

	void Start()
	{
		// Both dropdown captions start as the localized "Label_Select" text.
		CurrentCountry = ClanTypeText = TextController.Instance.getText("Label_Select");

		ClanController.OnSearchUpdate += OnSearchReceive;

		TypesList.onMemberPress = OnTypePress;
		// Pressing a synthetic Open card sets the initial filter and caption, and also schedules
		// CloseTypes.
		TypeCard typeCard = new TypeCard();
		typeCard.Type = JoinType.Open;
		OnTypePress(typeCard); //to set first type
		//get count
		TypesList.getMemberCount = GetClanTypeCount;
	}

	private void OnSearchReceive()
	{
		UpdateList();
		scrollFitter.ResetScroll();
	}

	public void Open()
	{	
		// Zeros everywhere mean no filter. The scroll is sized from the results already held, and
		// fresh results arrive later through OnSearchReceive.
		ServerController.Instance.ClanSearch(String.Empty, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		scrollFitter.ResetScroll();
		scrollFitter.UpdateScroll(ClanController.Instance.SearchResult.Count);
		UpdateWindow();
	}

	public void UpdateWindow()
	{
		CountryLabel.text = CurrentCountry;
		TypeLabel.text = ClanTypeText;
		if(ClanController.Instance.ClanID > 0)
		{			
			ClanButton.SetActive(true);
			CreateClanButton.SetActive(false);
		}
		else
		{
			ClanButton.SetActive(false);
			CreateClanButton.SetActive(true);
		}
	}

	public void OnTypePress(object obj)
	{
		TypeCard card = (TypeCard)obj;
		ClanType = card.Type;
		if(ClanType != JoinType.All)
		{
			// All has no label in GetTypeText, so it uses the literal "ALL".
			ClanTypeText = ClanController.Instance.GetTypeText(ClanType);
		}
		else
		{
			ClanTypeText = "ALL";
		}
		UpdateWindow();
		// The delay lets the press finish before the list is hidden.
		Invoke("CloseTypes",0.1f);
	}

	public void OpenContries()
	{
		if(!CountryActive)
		{
			LogController.Log("Show Country", LogController.LogType.Info);
			CountryListObject.SetActive(true);
			CountryActive = true;
		}
		else
		{
			HideCountries();
		}
	}

	public void OpenTypes()
	{
		if(!TypesActive)
		{
			TypesList.gameObject.SetActive(true);
			TypesActive = true;
		}
		else
		{
			CloseTypes();
		}
	}

	public void CloseTypes()
	{
		TypesList.gameObject.SetActive(false);
		TypesActive = false;
	}
	
	public void HideCountries()
	{
		LogController.Log("Hide Country", LogController.LogType.Info);
		CountryListObject.SetActive(false);
		CountryActive = false;
	}


	public void Search()
	{
		int levelMin = min_level_init;
		int levelMax = max_level_init;
		int membersMin = min_members_init;
		int membersMax = max_members_init;
		int gloryMin = min_glory_init;
		int gloryMax = max_glory_init;
		int level = level_init;

		//error code;
		int euro_code;
		int value;

		// Same rule for each field: empty keeps the default; a nonzero code from CheckValidInput
		// keeps the default and leaves the text; a valid negative number keeps the default and
		// writes it back. For example, LevelMax "-3" sends 10 and shows "10".
		if(LevelMin.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(LevelMin.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(LevelMin.text);
				if(value<0)
				{
					//bad try? abandon changes
					LevelMin.text = levelMin.ToString();
				}
				else
				{
					levelMin = value;
				}
			}
		}
		
		
		if(LevelMax.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(LevelMax.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(LevelMax.text);
				if(value<0)
				{
					//bad try? abandon changes
					LevelMax.text = levelMax.ToString();
				}
				else
				{
					levelMax = value;
				}
			}
		}
		
		if(MembersMin.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(MembersMin.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(MembersMin.text);
				if(value<0)
				{
					//bad try? abandon changes
					MembersMin.text = membersMin.ToString();
				}
				else
				{
					membersMin = value;
				}
			}
		}
		
		
		if(MemberMax.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(MemberMax.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(MemberMax.text);
				if(value<0)
				{
					//bad try? abandon changes
					MemberMax.text = membersMax.ToString();
				}
				else
				{
					membersMax = value;
				}
			}
		}

		if(MinGlory.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(MinGlory.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(MinGlory.text);
				if(value<0)
				{
					//bad try? abandon changes
					MinGlory.text = gloryMin.ToString();
				}
				else
				{
					gloryMin = value;
				}
			}
		}
		
		
		if(MaxGlory.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(MaxGlory.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(MaxGlory.text);
				if(value<0)
				{
					//bad try? abandon changes
					MaxGlory.text = gloryMax.ToString();
				}
				else
				{
					gloryMax = value;
				}
			}
		}

		if(ConditionalLevelField.text.Length>0)
		{
			euro_code = TextController.CheckValidInput(ConditionalLevelField.text, 1);
			if(euro_code == 0)
			{
				//new int
				value = int.Parse(ConditionalLevelField.text);
				if(value<0)
				{
					//bad try? abandon changes
					ConditionalLevelField.text = level.ToString();
				}
				else
				{
					level = value;
				}
			}
		}
		int type = (int)this.ClanType;
		// Argument order is name, level range, glory range, member range, join type, level,
		// country.
		ServerController.Instance.ClanSearch(String.Empty,
		                                     levelMin,
		                                     levelMax,
		                                     gloryMin,
		                                     gloryMax,
		                                     membersMin,
		                                     membersMax,
		                                     type,
		                                     level,
		                                     CountryCode);
		HideButtons();
	}

	public void UpdateList()
	{
		scrollFitter.UpdateScroll( ClanController.Instance.SearchResult.Count);
		// Expects at least five content groups. Moving each to the end in turn leaves their
		// sibling order as 0 to 4 before each is reinitialized for search results.
		for(int i=0;i<5;i++)
		{
			ContentGroups[i].transform.SetAsLastSibling();
			ContentGroups[i].Initialize(ClanListType.Search);
		}
	}

	public int GetClanTypeCount()
	{
		// 3 join types plus "All" gives 4 rows.
		return ClanController.JoinTypesCount +1; //have one element as All
	}
	//------------------------------------------------- country section------------------

	public void SelectCountry(int code, String name)
	{
		// The code and caption update at once; only the list hiding is delayed.
		Invoke("HideCountries",0.1f);
		CurrentCountry = name;
		this.CountryCode = code;
		UpdateWindow();
	}
}
