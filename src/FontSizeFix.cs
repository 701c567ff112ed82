/*
 * Grows a Text's font by sizeDelta while the language is Russian and restores the original size
 * otherwise, rechecking on every language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontSizeFix : MonoBehaviour {

    private Text curText;
    private int startSize;
    public int sizeDelta = 4;

    private void Awake()
    {
        curText = GetComponent<Text>();
        startSize = curText.fontSize;

        ServerController.OnLanguageChange += TryResize;
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event so it no longer calls into this destroyed component.
        ServerController.OnLanguageChange -= TryResize;
    }

    private void TryResize()
    {
        int newSize = TimeToChangeSize();
        if(newSize != 0)
            curText.fontSize = newSize;
    }

    private int TimeToChangeSize()
    {
        // Returns 0 for no change. With start size 20 and delta 4, switching to Russian returns
        // 24; switching away from Russian from 24 returns 20.
        if(MainController.CurrentLanguage == (int)Languages.Russian && curText.fontSize != startSize + sizeDelta)
            return startSize + sizeDelta;
        else if(curText.fontSize != startSize)
            return startSize;

        return 0;
    }

}
