using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the message windows (Interface.MessageWindows), found by their Code. An AutoHide window (a
/// temporary message) closes itself HideDelay seconds after it is shown.
/// </summary>
public class WarningWindow : MonoBehaviour
{
    public int Code;
    public Text MessageText;
    public bool AutoHide;
    public float HideDelay = 3f;

    private float shownAt = -1f;
    private Vector3 normalScale;
    private bool scaleKnown;

    /// <summary>Shows the phrase of a key, or the text itself when it is not a key.</summary>
    public void SetText(string text)
    {
        MessageText.text = TextController.Instance.getText(text, false);
    }

    /// <summary>Back to the window's own size (the opening tween scales it).</summary>
    public void ResetSize()
    {
        if (!scaleKnown)
        {
            normalScale = transform.localScale;
            scaleKnown = true;
        }
        transform.localScale = normalScale;
    }

    public void CloseWindow()
    {
        Interface.Instance.DisableMessageWindow(gameObject);
    }

    protected void Update()
    {
        if (shownAt < 0f)
        {
            shownAt = Time.time;
        }
        else if (AutoHide && Time.time - shownAt >= HideDelay)
        {
            CloseWindow();
        }
    }

    protected void OnDisable()
    {
        shownAt = -1f;
    }
}
