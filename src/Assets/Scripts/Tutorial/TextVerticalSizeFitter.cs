using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text box whose height follows its text: the lines the text takes at the label's width and font size.
/// </summary>
public class TextVerticalSizeFitter : MonoBehaviour
{
    public Text Label;
    public float Padding = 20f;
    /// <summary>Average glyph width as a share of the font size.</summary>
    public float GlyphWidth = 0.5f;

    public void SetText(string text)
    {
        Label.text = text;

        RectTransform rect = GetComponent<RectTransform>();
        float lineWidth = System.Math.Max(1f, rect.sizeDelta.x - Padding);
        int charsPerLine = System.Math.Max(1, (int)(lineWidth / (Label.fontSize * GlyphWidth)));
        int lines = 0;
        foreach (string paragraph in text.Split('\n'))
        {
            lines += System.Math.Max(1, Mathf.CeilToInt((float)paragraph.Length / charsPerLine));
        }
        rect.SetHeight(lines * Label.fontSize * 1.2f + Padding);
    }
}
