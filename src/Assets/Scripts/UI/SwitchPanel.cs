/*
 * Works as a tab switcher: SetActive shows the object at one index, hides the rest and records
 * that index in ActiveIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SwitchPanel : MonoBehaviour {

    public List<GameObject> ObjectList;

    public int ActiveIndex = 0;

    /// <summary>
    /// An out-of-range id hides every object and leaves ActiveIndex at its previous value.
    /// </summary>
    public void SetActive(int id)
    {
        for (int n = 0; n < ObjectList.Count; n++)
        {
            if (id == n)
            {
                ObjectList[n].SetActive(true);
                ActiveIndex = n;

            }
            else {
                ObjectList[n].SetActive(false);
            }

        }
    }
}
