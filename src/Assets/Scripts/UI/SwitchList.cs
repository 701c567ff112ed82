/*
 * Shows exactly the objects whose list positions appear in the given index list and hides all
 * others; indexes past the end are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SwitchList : MonoBehaviour {

    public List<GameObject> ObjectList;

    public void SetActive(List<int> ActiveElements)
    {
        for (int n = 0; n < ObjectList.Count;n++ )
        {
            ObjectList[n].SetActive(ActiveElements.Contains(n));
        }
    }
    


}
