using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Help popup: shows the phrase of a help key.
/// </summary>
public class InfoWindow : MonoBehaviour
{
    public Text InfoText;

    public void SetText(string key)
    {
        InfoText.text = TextController.Instance.getText(key);
    }
}
