using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab copies under a parent: pool[i] hands out (and shows) the i-th copy, DeactNonActive hides
/// the copies not handed out since the last round.
/// </summary>
public class Pool<T> where T : Component
{
    private readonly GameObject prefab;
    private readonly Transform parent;
    private readonly List<T> items = new List<T>();
    private readonly HashSet<int> used = new HashSet<int>();

    public Pool(GameObject prefab, Transform parent, int size)
    {
        this.prefab = prefab;
        this.parent = parent;
        CheckSize(size);
        DeactiveAll();
    }

    public T this[int index]
    {
        get
        {
            CheckSize(index + 1);
            used.Add(index);
            items[index].gameObject.SetActive(true);
            return items[index];
        }
    }

    /// <summary>Makes sure the pool holds at least size copies.</summary>
    public void CheckSize(int size)
    {
        while (items.Count < size)
        {
            GameObject copy = Object.Instantiate(prefab, parent.position, Quaternion.identity, parent);
            copy.SetActive(false);
            items.Add(copy.GetComponent<T>());
        }
    }

    public void DeactiveAll()
    {
        used.Clear();
        foreach (T item in items)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void DeactNonActive()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (!used.Contains(i))
            {
                items[i].gameObject.SetActive(false);
            }
        }
        used.Clear();
    }
}
