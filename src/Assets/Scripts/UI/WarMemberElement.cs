/*
 * Fills one row of a clan war member list from the row's index. The data source depends on the ID
 * of the ClanMembersList the row sits under: ID 1 reads the player's own clan, and any other ID
 * reads the enemy clan.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WarMemberElement : GroupElement{

    public Image Back;
    public Text PlayerName;
    public Text BattlesCount;
    public Text Glory;

    public int ClanID;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void UpdateInfo()
    {

        ClanMembersList list = GetComponentInParent<ClanMembersList>();

        if (list.ID == 1) {
            ClanMember member = ClanController.Instance.getMember(index);
            PlayerName.text = member.GetName();
            Glory.text = string.Empty + member.Glory;
            // Shown as wins over fights performed; for example, 3 wins in 5 fights reads "3/5".
            BattlesCount.text = string.Empty + member.ClanWarWins + "/" + member.FightPerformed;

            // Only the current user's own row gets the highlight background, tinted with the war
            // window's SelectColor.
            if (member.PlayerID == ServerController.UserID)
            {
                Back.color = ClanWarWindow.Instance.SelectColor;
                Back.gameObject.SetActive(true);
            }
            else {
                Back.gameObject.SetActive(false);
            }
        }
        else {
          ClanMember clanEnemy =  ClanWarController.Instance.GetEnemyAtIndex(index);
            if (clanEnemy != null)
            {
                PlayerName.text = clanEnemy.GetName();
                Glory.text = string.Empty + clanEnemy.Glory;
                BattlesCount.text = string.Empty + clanEnemy.ClanWarWins + "/" + clanEnemy.FightPerformed;

                Back.gameObject.SetActive(false);
            }
            else {
                // A missing enemy leaves the row's texts as they were and only writes a log entry.
                LogController.Log("Member at index " + index + " doesnt exist", LogController.LogType.Info);
            }
        }
    }
}
