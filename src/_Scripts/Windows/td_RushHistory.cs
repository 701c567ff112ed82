/*
 * Shows the player's rush history on opponent cards. Enabling the window asks the server to load
 * rush data, and the load event fills card i with entry i.
 */
using UnityEngine;
using System.Collections.Generic;

public class RushHistory : MonoBehaviour {

    [SerializeField]
    List<RushOpponent> opponentCards;

    void Awake()
    {
        ServerController.OnRushLoaded += UpdateCards;
    }

    void OnEnable()
    {
        ServerController.Instance.LoadRush();
    }

    void UpdateCards()
    {

        for (int i = 0; i < opponentCards.Count; i++)
        {
            // Cards past the end of the list are deactivated, e.g. three entries on five cards
            // hide the last two.
            if (Player.rushInfo.rush.Count < i + 1)
            {
                opponentCards[i].Deactivate();
                continue;
            }
            opponentCards[i].SetCard(Player.rushInfo.rush[i]);
        }
    }

}
