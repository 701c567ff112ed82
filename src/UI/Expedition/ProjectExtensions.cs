using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Small helpers on engine and system types.
/// </summary>
public static class ProjectExtensions
{
    /// <summary>SetActive on an object that may be missing, only when the state changes.</summary>
    public static void SetActiveSafe(this GameObject obj, bool state)
    {
        if (obj != null && obj.activeSelf != state)
        {
            obj.SetActive(state);
        }
    }

    public static void InvokeSafe(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }

    public static void InvokeSafe<T>(this Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }

    /// <summary>True when the UI object pressed now is this object or one of its children.</summary>
    public static bool IsCurUIPressed(this GameObject obj)
    {
        if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
        {
            return false;
        }
        for (Transform t = EventSystem.current.currentSelectedGameObject.transform; t != null; t = t.parent)
        {
            if (t.gameObject == obj)
            {
                return true;
            }
        }
        return false;
    }

    public static float GetWidth(this RectTransform rect)
    {
        return rect.sizeDelta.x;
    }

    public static float GetHeight(this RectTransform rect)
    {
        return rect.sizeDelta.y;
    }

    public static void SetWidth(this RectTransform rect, float width)
    {
        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform rect, float height)
    {
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }

    /// <summary>Puts the rect over the target: same place and size.</summary>
    public static void SetAs(this RectTransform rect, RectTransform target)
    {
        rect.position = target.position;
        rect.sizeDelta = target.sizeDelta;
    }
}
