/*
 * Fills a fixed set of LocationItem rows from the front of a shared city list and hides rows left
 * over from a previous fill.
 */
using UnityEngine;

public class LocationList : MonoBehaviour
{
    public LocationItem[] listItems;

    /// <summary>
    /// The list is consumed: each shown city is removed from index 0, so the caller's list shrinks
    /// by the number of rows filled. When count exceeds the rows, the extra cities stay in the
    /// list.
    /// </summary>
    public void setListItems(int count, ref System.Collections.Generic.List<CityBalance> c)
    {
        var i = 0;
        if (count > 0)
            for (; i < count; i++)
                if (i < listItems.Length)
                {
                    listItems[i].setLocationCity(c[0]);
                    listItems[i].gameObject.SetActive(true);
                    c.RemoveAt(0);
                }

        // Hiding stops at the first row that is already inactive.
        for (; i < listItems.Length && listItems[i].gameObject.activeInHierarchy; i++)
            listItems[i].gameObject.SetActive(false);
    }
}
