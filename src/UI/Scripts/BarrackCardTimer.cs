/*
 * Drives one queued hire card. setCard fills the card and registers it with ArmyTimerController
 * under the user unit ID, with the timer, progress bar and cancel icon hidden. Only after
 * SetAsNewActive marks the card as lead does updateTimer write the countdown text and the progress
 * fill, so cards that are not lead ignore timer updates. removeItem asks the controller to stop
 * that hire.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarrackCardTimer : MonoBehaviour
{
    public int time;
    /// <summary>
    /// Seconds left at the moment the card was set up or promoted to lead; used as the full length
    /// of the progress bar.
    /// </summary>
    private int timerEnd;
    private int ID;

    #region UI
    public Text TimerLabel;
    public Text CountLabel;
    public Image ProgressBar;
    public Image HeroIcon;
    public Image CancelIcon;
    public Image BlackLine;
    public Image BackgroundIcon;
    #endregion

    private bool isLead;

    public bool isVisible = true;

    private float hireTime;

    public int Queque = 0;

    public void setCard(int userUnitID, int unitID, int time, int Type)
    {
        this.Queque = Type;
        this.HeroIcon.sprite = Storage.Instance.getUnitIco(unitID, true);
        this.ID = userUnitID;
        this.time = time;
        this.timerEnd = time - TimeController.ServerTime;

        ArmyTimerController.Instance.addTimerCard(userUnitID,this);
        updateTimer(timerEnd);
            
        TimerLabel.gameObject.SetActive(false);
        ProgressBar.gameObject.SetActive(false);
        CancelIcon.gameObject.SetActive(false);
    }

    #region HeroCard Functions

    public int GetUnitID()
    {
        return ID;
    } 

    public void updateEndTime(int time)
    {
        this.time = time;
        timerEnd = time - TimeController.ServerTime;
            
        updateTimer(timerEnd);
    }

    public void updateTimer(int timeLeft)
    {
        if (isLead)
        {
            TimerLabel.text = MainController.SecondsToTimer(timeLeft, true);
            // The fill is the share of the starting span that is still left, e.g. timerEnd 120 and
            // timeLeft 30 give 0.25.
            ProgressBar.fillAmount = timeLeft / (float)timerEnd;
        }
    }

    public void removeItem()
    {
        ArmyTimerController.Instance.stopHire(ID);
    }

    #endregion

    public void SetAsNewActive()
    {
        if (!isLead)
        {
            // Recomputing here makes the bar start full from the moment the card becomes lead
            // rather than from when it was queued; a card that is already lead keeps its old span.
            timerEnd = time - TimeController.ServerTime;            
        }

        BackgroundIcon.color = Color.white;
        HeroIcon.color = Color.white;

        transform.SetAsLastSibling();
        // isLead must be true before updateTimer runs, or the call writes nothing.
        isLead = true;
        updateTimer(timerEnd);
        TimerLabel.gameObject.SetActive(true);
        ProgressBar.gameObject.SetActive(true);
        CancelIcon.gameObject.SetActive(true);
        BlackLine.gameObject.SetActive(true);
    }
}
