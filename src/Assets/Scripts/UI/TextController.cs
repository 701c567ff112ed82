using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Localization: the phrases of the locale file ("phrases": key → text) looked up by key, and text helpers.
/// A text that is not a key comes back unchanged, so already built or translated texts can pass through.
/// </summary>
public class TextController : MonoBehaviour
{
    public static TextController Instance;

    /// <summary>Material of the font with the Arabic script, for 3D labels (TextMeshPro).</summary>
    public Material NotoSans_Bold;

    private static readonly string[] NamePrefixes = { "Brave", "Iron", "Red", "Wild", "Dark", "Swift", "Grey", "Stone", "Bold", "Storm" };
    private static readonly string[] NameSuffixes = { "Wolf", "Hawk", "Bear", "Lion", "Fox", "Raven", "Blade", "Shield", "Rider", "Lord" };

    private JSONNode phrases;
    private readonly HashSet<string> reportedKeys = new HashSet<string>();

    void Awake()
    {
        Instance = this;
    }

    public static bool IsRTLLanguage
    {
        get { return MainController.CurrentLanguage == (int)Languages.Arabic; }
    }

    public void ParseLanguageFile(JSONNode phrasesNode)
    {
        phrases = phrasesNode;
        reportedKeys.Clear();
    }

    /// <summary>The phrase of the key; the key itself when the locale has no such phrase.</summary>
    public string getText(string key, bool reportMissing = true)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        if (phrases != null)
        {
            JSONNode node = phrases[key];
            if (!node.IsNull())
            {
                return node.Value;
            }
            if (reportMissing && reportedKeys.Add(key))
            {
                LogController.Log("Phrase not found: " + key, LogController.LogType.Warning);
            }
        }
        return key;
    }

    /// <summary>The phrase for a label: in a right-to-left language it is turned for display.</summary>
    public string getText(string key, Component target)
    {
        string text = getText(key);
        return IsRTLLanguage ? ApplyRTL(text) : text;
    }

    /// <summary>The text for a 3D label; isRaw: the text is already built, not a key.</summary>
    public string getText(string text, Component target, Material font, bool isRaw = false)
    {
        if (!isRaw)
        {
            text = getText(text);
        }
        if (!IsRTLLanguage)
        {
            return text;
        }
        Renderer labelRenderer = target != null ? target.GetComponent<Renderer>() : null;
        if (labelRenderer != null && font != null)
        {
            labelRenderer.material = font;
        }
        return ApplyRTL(text);
    }

    public string GetRandomName()
    {
        return NamePrefixes[UnityEngine.Random.Range(0, NamePrefixes.Length)]
            + NameSuffixes[UnityEngine.Random.Range(0, NameSuffixes.Length)]
            + UnityEngine.Random.Range(10, 1000);
    }

    /// <summary>"Label_Neutral" … "Label_Honorable" (Enums.Reputation).</summary>
    public string GetReputationName(int reputationID)
    {
        return getText("Label_" + (Enums.Reputation)reputationID);
    }

    public static string ResLabelByType(ResourceType type)
    {
        return Instance.getText("Label_" + type);
    }

    /// <summary>A Resources text file parsed as JSON; null when there is no such file.</summary>
    public static JSONNode LoadJsonFile(string path)
    {
        TextAsset file = Resources.Load(path) as TextAsset;
        if (file == null)
        {
            return null;
        }
        return JSONNode.Parse(file.text);
    }

    /// <summary>A text with right-to-left script (Arabic, Persian, Hebrew) turned for a left-to-right label.</summary>
    public static string ApplyRTL(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text ?? string.Empty;
        }
        foreach (char c in text)
        {
            if ((c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFEFC'))
            {
                return Reverse(text);
            }
        }
        return text;
    }

    public static string Reverse(string text)
    {
        char[] chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    /// <summary>"+5" for 5, nothing for 0.</summary>
    public static string SetIfNotZero(char sign, int value)
    {
        return value != 0 ? sign.ToString() + value : string.Empty;
    }

    public static string SetColor(string text, string color)
    {
        if (!color.StartsWith("#"))
        {
            color = "#" + color;
        }
        return "<color=" + color + ">" + text + "</color>";
    }

    /// <summary>Puts the value in place of each free-standing symbol (a placeholder such as "x" in "Level x").</summary>
    public static string SymbolReplacer(char symbol, string value, string text)
    {
        StringBuilder result = new StringBuilder(text.Length + value.Length);
        for (int i = 0; i < text.Length; i++)
        {
            bool freeStanding = text[i] == symbol
                && (i == 0 || !char.IsLetter(text[i - 1]))
                && (i == text.Length - 1 || !char.IsLetter(text[i + 1]));
            if (freeStanding)
            {
                result.Append(value);
            }
            else
            {
                result.Append(text[i]);
            }
        }
        return result.ToString();
    }

    /// <summary>Breaks a title on two lines at its first space.</summary>
    public static string MakeEnter(string text)
    {
        int space = text.IndexOf(' ');
        return space < 0 ? text : text.Substring(0, space) + "\n" + text.Substring(space + 1);
    }

    /// <summary>0 when the input is valid, 1 when shorter than minChars, 2 when it holds a forbidden character.</summary>
    public static int CheckValidInput(string input, int minChars, bool isName = false)
    {
        if (string.IsNullOrEmpty(input) || input.Trim().Length < minChars)
        {
            return 1;
        }
        foreach (char c in input)
        {
            bool allowed = char.IsLetterOrDigit(c) || c == '_' || c == '-' || (!isName && (c == ' ' || char.IsPunctuation(c)));
            if (!allowed)
            {
                return 2;
            }
        }
        return 0;
    }
}
