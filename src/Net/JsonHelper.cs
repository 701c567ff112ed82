using System;
using UnityEngine;

/// <summary>
/// JsonUtility for a JSON array: FromJson&lt;T&gt;("[…]") → T[].
/// </summary>
public static class JsonHelper
{
    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }

    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}");
        return wrapper.Items ?? new T[0];
    }
}
