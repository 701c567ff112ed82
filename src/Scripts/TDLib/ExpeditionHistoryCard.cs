/*
 * Renders one entry of an expedition's history list by switching which child in states is active.
 * The entry is either an event message, with its localized text and HH:mm time, or a page-change
 * card.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionHistoryCard : MonoBehaviour
{
    [SerializeField] private Text cardMessage;
    [SerializeField] private Text cardTime;
    [SerializeField] private GameObject[] states;

    public void SetMessageCard(ExpeditionMessage message)
    {
        SetState(ExpeditionHistoryCardState.MESSAGE);
        gameObject.SetActiveSafe(true);
        cardMessage.text = TextController.Instance.getText("expedition_event" + message.expeditionID);
        cardTime.text = string.Format("{0:HH:mm}", OnlineBuffer.UnixTimeStampToDateTime(message.time));
    }

    public void SetPageChangeCard(ExpeditionHistoryCardState state, bool isActive)
    {
        SetState(state);
        gameObject.SetActiveSafe(isActive);
    }

    public void SetState(ExpeditionHistoryCardState cardState)
    {
        // states is indexed by the enum's integer value, and only that child stays active.
        int tempState = (int)cardState;
        for (int i = 0; i < states.Length; i++)
        {
            states[i].gameObject.SetActiveSafe(tempState == i);
        }
    }

    public void Deact()
    {
        gameObject.SetActiveSafe(false);
    }
}
