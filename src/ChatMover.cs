/*
 * Slides the chat panel open and closed with a short GoKit tween and polls the server while the
 * panel is open. Start picks the open x position from the screen aspect. Opening stores the
 * current x, closing tweens back to it and then deactivates the window. FastHide snaps back
 * without a tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMover : MonoBehaviour
{
    public Button chatButton, supportButton;
    public ChatWindow chatWindow;

    private const float DELAY_TIME = 20.0f;
    private const float AnimTime = 0.1f;
    private bool isOpen;
    private float oldPostionX;

    private Vector3 Position5_3 = new Vector3(-50, 0, 0);
    private Vector3 Position16_9 = new Vector3(-51, 0, 0); // For 1.7 and higher
    private Vector3 Position16_10 = new Vector3(-59, 0, 0); // For 1.7 and lower
    private Vector3 MoveToPosition;

    private float lastUpdateTime;

    static public ChatMover Instance;

    public void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Toggles the panel. Opening fetches chat data at once, before the tween starts, and shows the
    /// window and the support button. Closing leaves the window active until the tween completes.
    /// </summary>
    public void MoveChatObject()
    {
        if (isOpen)
        {
            PlayAnimation(false);
            isOpen = false;
            supportButton.gameObject.SetActive(false);
        }
        else
        {
            UpdateChat();
            PlayAnimation(true);

            chatWindow.gameObject.SetActive(true);
            isOpen = true;
            supportButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// While open and outside battle, refreshes the chat whenever more than 20 seconds of game time
    /// have passed since the last refresh.
    /// </summary>
    private void FixedUpdate()
    {
        if (isOpen && !MainController.InBattle)
        {
            if (Time.time - lastUpdateTime > DELAY_TIME)
            {
                lastUpdateTime = Time.time;
                UpdateChat();
            }
        }
    }

    private void Start()
    {
        float aspect;
        // A wide screen with an aspect above 1.7 uses x = -51, other wide screens use -50, and a
        // non-wide screen uses -59.
        if (Interface.IsWideScreen(out aspect))
        {
            if (aspect > 1.7f)
            {
                MoveToPosition = Position16_9;
            }
            else
            {
                MoveToPosition = Position5_3;
            }
        }
        else
        {
            MoveToPosition = Position16_10;
        }

        chatWindow.gameObject.SetActive(false);
        isOpen = false;
    }

    private void UpdateChat()
    {
        ServerController.Instance.UpdateChat();
    }

    private void PlayAnimation(bool _isOpen)
    {
        Transform trans = this.gameObject.transform;
        Vector2 Scale = trans.localScale;
        float aspect;
        if (Interface.IsWideScreen(out aspect))
        {
            Scale = trans.localScale;
        }
        else
        {
            Scale = new Vector3(1, 1, 1);
        }
        float newXPos;
        if (_isOpen)
        {
            // The closed x is stored on each open, so closing and FastHide return to the position
            // the panel had just before opening.
            oldPostionX = trans.localPosition.x;
            newXPos = MoveToPosition.x;
        }
        else
        {
            newXPos = oldPostionX;
        }

        PositionTweenProperty prop = new PositionTweenProperty(new Vector3(newXPos, trans.localPosition.y, trans.localPosition.z), false, true);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(prop);

        GoTween t = new GoTween(trans, AnimTime, config);

        // Only the closing tween deactivates the chat window, and only once the slide has
        // finished.
        if (!_isOpen)
        {
            t.setOnCompleteHandler(HideChat);
        }

        Go.addTween(t);
    }

    /// <summary>
    /// Does nothing when the panel is already closed. Otherwise it moves the panel straight to the
    /// stored closed x with no animation.
    /// </summary>
    public void FastHide()
    {
        if (isOpen)
        {
            isOpen = false;
            transform.localPosition = new Vector3(oldPostionX, transform.localPosition.y, transform.localPosition.z);
            chatWindow.gameObject.SetActive(false);
            supportButton.gameObject.SetActive(false);
        }
    }

    private void HideChat(AbstractGoTween tween)
    {
        chatWindow.gameObject.SetActive(false);
    }
}
