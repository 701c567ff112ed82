using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drop-down list of entries: shows as many entries as getMemberCount gives; a tapped entry goes to onMemberPress.
/// </summary>
public class TextList : MonoBehaviour
{
    public List<Component> Members = new List<Component>();

    public Action<object> onMemberPress;
    public Func<int> getMemberCount;

    void OnEnable()
    {
        int count = getMemberCount != null ? getMemberCount() : Members.Count;
        for (int i = 0; i < Members.Count; i++)
        {
            Members[i].gameObject.SetActive(i < count);
        }
    }

    /// <summary>The entry's button.</summary>
    public void PressMember(int index)
    {
        if (onMemberPress != null)
        {
            onMemberPress(Members[index]);
        }
    }
}
