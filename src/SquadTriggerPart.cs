/*
 * Resolves its squad once when enabled. It first looks for a Squad among its parents, then for the
 * squad in BattleController.AllSquads whose Banner is the parent banner.
 */
using UnityEngine;

// Collider (tagged "squad") that the set-target mode hits to pick a squad.
public class SquadTriggerPart : MonoBehaviour
{
    public Squad squad;

    void OnEnable()
    {
        if (squad == null)
        {
            squad = FindSquad();
        }
    }

    Squad FindSquad()
    {
        Squad own = GetComponentInParent<Squad>();
        // Without a BattleController, the parent lookup's result is returned even when it is null.
        if (own != null || BattleController.Instance == null)
        {
            return own;
        }
        BannerBehaviour banner = GetComponentInParent<BannerBehaviour>();
        foreach (Squad sq in BattleController.Instance.AllSquads)
        {
            if (sq != null && sq.Banner == banner)
            {
                return sq;
            }
        }
        // The squad stays null when nothing matches, and the next OnEnable tries again.
        return null;
    }
}
