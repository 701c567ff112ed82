/*
 * Recycles a few TopPlayersUpdateGroup children inside a scroll list. UpdateScroll resets the
 * content to the top and sizes it from the element count. When the content passes a threshold,
 * ScrollValueChange moves groups from one end of the child list to the other. Each group spans 175
 * units, and TopUpdateIndex and DownUpdateIndex shift together to track the window of group
 * indices.
 */
using UnityEngine;
using UnityEngine.UI;
using Logger = LogController.LogType;

public class TopScrollContentFitter : MonoBehaviour
{
    public ScrollRect Scroll;

    private RectTransform thisRect;

    private Transform Holder;

    private float UpUpdateTreshHold;
    private float DownUpdateTreshHold;

    public int TopUpdateIndex;
    public int DownUpdateIndex;

    public void OnEnable()
    {
        if (thisRect == null)
        {
            thisRect = GetComponent<RectTransform>();
            Holder = transform;
        }
    }

    public void ScrollDown()
    {
        TopUpdateIndex++;
        DownUpdateIndex++;
        Vector2 NewPos = new Vector2(0, 0);
        // The first child is moved to the bottom at y = -175 × DownUpdateIndex; e.g. going from 3
        // to 4 places it at -700.
        NewPos.y = -175 * (DownUpdateIndex);
        TopPlayersUpdateGroup C = Holder.GetChild(0).GetComponent<TopPlayersUpdateGroup>();
        if (C != null)
        {
            C.thisRect.anchoredPosition = NewPos;
            C.UpdateIndex = DownUpdateIndex;
            C.transform.SetAsLastSibling();
            C.Initialize(C.UpdateIndex);

        }
    }

    public void ScrollUp()
    {
        TopUpdateIndex--;
        DownUpdateIndex--;
        Vector2 NewPos = new Vector2(0, 0);
        NewPos.y = -175 * (TopUpdateIndex - 1);
        TopPlayersUpdateGroup C = Holder.GetChild(Holder.childCount - 1).GetComponent<TopPlayersUpdateGroup>();
        C.thisRect.anchoredPosition = NewPos;

        C.UpdateIndex = TopUpdateIndex - 1;
        C.transform.SetAsFirstSibling();
        C.Initialize(C.UpdateIndex);

    }


    public void UpdateScroll(int element_count)
    {
        if (thisRect == null)
        {
            thisRect = GetComponent<RectTransform>();
            Holder = transform;
        }
        Scroll.verticalNormalizedPosition = 1;
        TopUpdateIndex = 0;
        // The window starts at indices 0 and 3, with thresholds one group (175) above and below
        // position 0.
        DownUpdateIndex = 3;
        thisRect.anchoredPosition = new Vector2(0, 0);
        DownUpdateTreshHold = thisRect.anchoredPosition.y + 175;
        UpUpdateTreshHold = thisRect.anchoredPosition.y - 175;
        Vector2 Size = thisRect.sizeDelta;
        // 35 units per element, so one 175-unit group span equals five elements.
        Size.y = element_count * 35;
        thisRect.sizeDelta = Size;
    }
    public void ResetScroll()
    {
        Scroll.verticalNormalizedPosition = 1;
    }
    public void ScrollValueChange()
    {
        if (thisRect.anchoredPosition.y > DownUpdateTreshHold - 10f)
        {
            LogController.Log("UpdateDown", Logger.Info);

            // Snaps to the nearest group boundary and recentres both thresholds on it; e.g. y =
            // 360 gives round(2.06) = 2 and thresholds 525 and 175, and from TopUpdateIndex 0 two
            // ScrollDown calls run. The do-while always runs at least once.
            float Step = ((thisRect.anchoredPosition.y / 175f));
            int StepS = Mathf.RoundToInt(Step);

            float Step2 = StepS * 175;

            DownUpdateTreshHold = Step2 + 175;
            UpUpdateTreshHold = Step2 - 175;
            do
            {
                ScrollDown();
            } while (TopUpdateIndex < StepS);
        }
        else if (thisRect.anchoredPosition.y < UpUpdateTreshHold + 10f)
        {
            LogController.Log("UpdateUp", Logger.Info);

            // Same snapping in the other direction; e.g. y = 150 with TopUpdateIndex 2 gives step
            // 1 and thresholds 350 and 0, and one ScrollUp call runs.
            float Step = ((thisRect.anchoredPosition.y / 175f));
            int StepS = Mathf.RoundToInt(Step);

            float Step2 = StepS * 175;


            DownUpdateTreshHold = Step2 + 175;
            UpUpdateTreshHold = Step2 - 175;
            do
            {
                ScrollUp();
            } while (TopUpdateIndex > StepS);
        }
    }
}
