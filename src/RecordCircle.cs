/*
 * Shows one of three looks for a record: state 2 is a win, 1 is a loss, and any other value is the
 * normal look with its number. The number label is rewritten only in the normal case, e.g.
 * SetState(0, 3) shows "3".
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordCircle : MonoBehaviour {

    public GameObject WinState;
    public GameObject LooseState;
    public GameObject NormalState;
    public Text NumberLabel;

    public void SetState(int state, int number)
    {
        if (state == 2)
        {
            WinState.SetActive(true);
            LooseState.SetActive(false);
            NormalState.SetActive(false);
        } else if (state == 1)
        {
            WinState.SetActive(false);
            LooseState.SetActive(true);
            NormalState.SetActive(false);
        } else
        {
            WinState.SetActive(false);
            LooseState.SetActive(false);
            NormalState.SetActive(true);
            NumberLabel.text = "" + number;
        }
    }
}
