using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Label that shows the phrase of its key (SettingWindow re-translates its labels on a language change).
/// </summary>
public class TranslateThis : MonoBehaviour
{
    public string Key;

    public void Translate()
    {
        // Needs a Text component on the same GameObject, or this line throws.
        GetComponent<Text>().text = TextController.Instance.getText(Key);
    }
}
