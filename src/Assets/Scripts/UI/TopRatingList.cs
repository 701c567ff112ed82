/*
 * Drives a recycled leaderboard view. A button picks one of four server queries, and when the
 * server raises OnTopListUpdate the scroll area is resized to the buffered entries and its five
 * row groups are rebuilt. Instance points to the most recently awakened list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopRatingList : MonoBehaviour {

    public TopScrollContentFitter scrollFitter;
    public static TopRatingList Instance;
    public Text BattlesLabel;
    public int ID;
    public int CurrentType;
    public List<TopPlayersUpdateGroup> ContentGroups = new List<TopPlayersUpdateGroup>();

    public void Awake()
    {
        Instance = this;
        // Subscribed for the component's whole lifetime and removed in OnDestroy, so a destroyed
        // list is not called back.
        ServerController.OnTopListUpdate += UpdateList;
    }

    public void OnDestroy()
    {
        ServerController.OnTopListUpdate -= UpdateList;
    }

    public void SwithcTopRequest(int type)
    {
        switch (type)
        {
            // Types 1 and 2 send the fixed code "ZZ", and types 3 and 4 send the player's own
            // country code. Any other value sends nothing but is still stored in CurrentType.
            case 1:
                ServerController.Instance.GetTopLeaderboardByThrophy("ZZ");
                break;
            case 2:
                ServerController.Instance.GetTopLeaderboardByLvl("ZZ");
                break;
            case 3:
                ServerController.Instance.GetTopLeaderboardByThrophy(Player.CountryCode);
                break;
            case 4:
                ServerController.Instance.GetTopLeaderboardByLvl(Player.CountryCode);
                break;
        }

        CurrentType = type;
    }

    public void OnEnable()
    {
        scrollFitter.ResetScroll();
        UpdateList();
    }

    public void UpdateList()
    {
        // The row count always comes from TopLevelList, whichever request type was sent.
        int count = OnlineBuffer.Instance.TopLevelList.Count;

        scrollFitter.Scroll.verticalNormalizedPosition = 0f;
        scrollFitter.UpdateScroll(count);
        scrollFitter.TopUpdateIndex = 0;
        scrollFitter.DownUpdateIndex = 3;

        // Expects ContentGroups to hold at least five groups. Moving each one to last sibling in
        // turn leaves them ordered 0 to 4 in the hierarchy.
        for (int n = 0; n < 5; n++)
        {
            TopPlayersUpdateGroup group = ContentGroups[n];
            group.ResetPosition();
            group.transform.SetAsLastSibling();
            group.Initialize();
        }
    }
}
