/*
 * Steps a text label through int-keyed strings stored in an IndexedDictionary, which is read by
 * position through KeyAtIndex and ElementAtIndex. currentIndex is a position, not a key, and it
 * wraps at both ends. Values must be added through AddValue before Start calls SetDefault.
 * Otherwise the label keeps its text until a later SetDefault, SetCurrentKey or step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class SelectField : MonoBehaviour {
    public Text TextField;
    IndexedDictionary ContentList = new IndexedDictionary();
    int currentIndex = 0;
    /// <summary>
    /// Only mirrors the label text; GetCurrentKey and GetCurrentValue read the dictionary at
    /// currentIndex instead.
    /// </summary>
    string currentValue = string.Empty;

	// Use this for initialization
	void Start () {
        SetDefault();
	}

    /// <summary>
    /// A duplicate key is ignored, so the first text added for that key is kept.
    /// </summary>
    public void AddValue(int key, string text) {
        if (!ContentList.ContainsKey(key)) {
            ContentList.Add(key, text);
        }
    }

    /// <summary>
    /// Returns 0 on an empty list, which cannot be told apart from a real key of 0.
    /// </summary>
    public int GetCurrentKey()
    {
        if (ContentList.Count > 0)
        {
            return ContentList.KeyAtIndex(currentIndex);
        }
           return 0;
    }

    public string GetCurrentValue()
    {
        if (ContentList.Count > 0)
        {
            return (string)ContentList.ElementAtIndex(currentIndex);
        }
           return string.Empty;
    }

    /// <summary>
    /// An unknown key or an empty list leaves the selection and the label unchanged.
    /// </summary>
    public void SetCurrentKey(int key) {
        if (ContentList.Count > 0)
        {
            if (ContentList.ContainsKey(key))
            {
                int EnumValue = (int)key;
                currentValue = (string)ContentList[EnumValue];
                currentIndex = ContentList.IndexOf(EnumValue);
                if (TextField != null)
                {
                    TextField.text = currentValue;
                }
            }
        }
    }

    public void NextValue() {
        if (ContentList.Count > 0)
        {
            currentIndex++;
            // With three entries, stepping forward from position 2 wraps to 0.
            if (currentIndex>=ContentList.Count)
            {
                currentIndex = 0;
            }
            currentValue = (string)ContentList.ElementAtIndex(currentIndex);
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }

    public void PrevValue()
    {
        if (ContentList.Count > 0)
        {
            currentIndex--;
            // Stepping back from position 0 wraps to Count - 1, for example to 2 with three
            // entries.
            if (currentIndex<0)
            {
                currentIndex = ContentList.Count-1;
            }
            currentValue = (string)ContentList.ElementAtIndex(currentIndex);
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }

    /// <summary>
    /// Moves to the first entry. This is the only place besides the step methods that refreshes the
    /// label from the list.
    /// </summary>
    public void SetDefault()
    {
        if (ContentList.Count > 0)
        {
            currentIndex = 0;
            int EnumValue = ContentList.KeyAtIndex(currentIndex);
            currentValue = (string)ContentList[EnumValue];
            if (TextField != null)
            {
                TextField.text = currentValue;
            }
        }
    }
}
