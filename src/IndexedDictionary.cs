using System.Collections.Generic;

/// <summary>
/// Dictionary int → object that keeps the order of insertion and gives access by index.
/// </summary>
public class IndexedDictionary
{
    private readonly List<int> keys = new List<int>();
    private readonly Dictionary<int, object> values = new Dictionary<int, object>();

    public int Count
    {
        get { return keys.Count; }
    }

    /// <summary>The value of the key; null when there is none.</summary>
    public object this[int key]
    {
        get
        {
            object value;
            return values.TryGetValue(key, out value) ? value : null;
        }
        set
        {
            if (!values.ContainsKey(key))
            {
                // Only new keys are appended, so setting a key again keeps its original position.
                keys.Add(key);
            }
            values[key] = value;
        }
    }

    /// <summary>Adds the pair; a key already present gets the new value in its place.</summary>
    public void Add(int key, object value)
    {
        this[key] = value;
    }

    public bool ContainsKey(int key)
    {
        return values.ContainsKey(key);
    }

    public int IndexOf(int key)
    {
        // Returns -1 when the key is absent; the search is linear in Count.
        return keys.IndexOf(key);
    }

    /// <summary>The key at the index; 0 when there is none (e.g. the last key of an empty one).</summary>
    public int KeyAtIndex(int index)
    {
        // Unlike ElementAtIndex, this never throws on a bad index.
        return index >= 0 && index < keys.Count ? keys[index] : 0;
    }

    public object ElementAtIndex(int index)
    {
        // An index outside 0..Count-1 throws.
        return values[keys[index]];
    }

    public void Clear()
    {
        // Keys and values always change together, so Count matches both.
        keys.Clear();
        values.Clear();
    }
}
