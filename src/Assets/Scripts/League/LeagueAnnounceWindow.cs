/*
 * Shows the reward table for the player's league as eight place rows, plus a side panel with the
 * league name, icon and league timer. The rows are built once in Start and re-filled on each
 * enable. The side panel is refreshed from FixedUpdate about once per second. Back returns to the
 * league window, while Close only closes this one.
 */
using System.Collections.Generic;
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class LeagueAnnounceWindow : MonoBehaviour
{
    public GameObject PlacePrefab;
    public Transform ListRoot;
    bool Loaded = false;
    public List<PlaceLine> PlaceList = new List<PlaceLine>();
    float OffsetY = 36;   
    Vector3 InitPos = new Vector3(0, 86, 0);

    void Start()
    {
        if (!Loaded)
        {
            LoadPlaceList();
        }
    }

    void OnEnable()
    {
        // Unity calls OnEnable before Start, so on the first enable PlaceList is still empty; the
        // rows get their values from SetPlace in LoadPlaceList instead.
        UpdateLeagueInfo();
    }

    void LoadPlaceList()
    {
        Vector3 _pos = InitPos;
        for (int i = 1; i <= 8; i++)
        {
            GameObject new_line = Instantiate(PlacePrefab, _pos, Quaternion.identity);
            new_line.transform.SetParent(ListRoot);
            // The row is positioned again in local space after parenting; y runs 86, 50, 14 and so
            // on, down to -166 for place 8.
            new_line.transform.localPosition = _pos;
            new_line.transform.localScale = new Vector3(1f, 1f, 1f);
			PlaceLine line = new_line.GetComponent<PlaceLine>();
			line.SetPlace(i);
			PlaceList.Add(line);
			_pos.y -= OffsetY;
        }
    }

    void UpdateLeagueInfo()
    {
        int i = 1;
        foreach (PlaceLine line in PlaceList)
        {
            line.SetPlace(i);
            i++;
        }
    }
	
	public Text TimerLabel;
	public Text LeagueNameLabel;
	public Image LeagueIcon;
	
	void UpdateLeftPanel() {
		int timer = LeagueController.Instance.GetLeagueTimer();
		TimerLabel.text = "" + MainController.SecondsToTimer(timer, true);
		
		LeagueInfo info = BalanceController.Instance.GetLeagueInfo(Player.LeagueID);
		if (info != null) {
			LeagueNameLabel.text = TextController.Instance.getText(info._Name);
		}
		
		Sprite icon = Storage.Instance.GetLeagueIcon(Player.LeagueID);
		if (icon != null) {
			LeagueIcon.sprite = icon;
			LeagueIcon.SetNativeSize();
		}
	}
	
	float LastUpdateTime;
	void Update() {
		
	}
	
	void FixedUpdate() {
		if (Time.time - LastUpdateTime >= 1f) {
			LastUpdateTime = Time.time;
			UpdateLeftPanel();
		}
	}
	
    public void Close()
    {
        Interface.Instance.CloseLeagueAnnounce();
    }

    public void Back()
    {
        Interface.Instance.CloseLeagueAnnounce();
        Interface.Instance.OpenLeagueWindow();
    }
}
