/*
 * Fills one commander bonus card from static commander data and then shows it: a localized
 * rank-and-name label, a localized bonus-type caption and the current bonus amount. Deact hides
 * the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewExpeditionCommanderBonus : MonoBehaviour
{
    [SerializeField] private Text commanderName;
    [SerializeField] private Text commanderBonus;
    [SerializeField] private Text bonusAmount;

    public void SetCard(int commanderID)
    {
        StaticClasses.ExpeditionCommander tempCommander = StaticData.Instance.Get.GetExpeditionCommander(commanderID);
        commanderName.text = TextController.Instance.getText(ExpeditionController.GenerateCommanderLabel(commanderID, tempCommander.rank_id));
        // The text key is the prefix plus the enum's integer value, so bonus type 2 reads key
        // CommanderBonus2.
        commanderBonus.text = TextController.Instance.getText("CommanderBonus" + (int)tempCommander.bonusType);
        bonusAmount.text = tempCommander.curBonusAmount.ToString();
        gameObject.SetActiveSafe(true);
    }

    public void Deact()
    {
        gameObject.SetActiveSafe(false);
    }
}
