/*
 * ElementUpdateGroup owns a block of AmountOfElements rows, created from ElementPrefab on first
 * use and stacked downward. It shows the data indices that start at UpdateIndex × AmountOfElements
 * and hides rows past ElementCount. The one-argument Initialize resets the block to InitIndex; the
 * two-argument one takes the block index directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElementUpdateGroup : MonoBehaviour
{
    public GameObject ElementPrefab;
    public RectTransform thisRect;
    public List <GroupElement> ElementsList = new List<GroupElement>();
    public int UpdateIndex;
    public int InitIndex;
    public int AmountOfElements;



    /// <summary>
    /// ClanMembersList calls this with the member count each time its list updates.
    /// </summary>
    public void Initialize(int ElementCount) {
        UpdateIndex = InitIndex;
        // The pool is built only while ElementsList is empty. Changing AmountOfElements afterwards
        // does not resize it, and a prefilled list needs at least AmountOfElements entries.
        if (ElementsList.Count == 0) {
            for (int i = 0; i < AmountOfElements; i++) {
                // The prefab must carry a GroupElement, because every row is positioned and filled
                // through that component.
                GameObject obj = Instantiate(ElementPrefab, Vector3.zero, Quaternion.identity);
                ElementsList.Add(obj.GetComponent<GroupElement>());
                ElementsList[i].transform.SetParent(transform);
                Vector2 pos = Vector2.zero;
                // Row i sits at y = -(50 + 35i): row 0 at -50 and row 2 at -120.
                pos.y = 50 + 35 * i;
                pos.y *= -1;
                ElementsList[i].thisRect.anchoredPosition = pos;
                ElementsList[i].thisRect.localScale = Vector3.one;
            }
        }
        for (int i = 0; i < AmountOfElements;i++ )
        {
            // With AmountOfElements 6 and UpdateIndex 2 this covers indices 12 to 17. With
            // ElementCount 15, rows 0 to 2 show 12 to 14 and rows 3 to 5 are hidden.
            int Index = UpdateIndex * AmountOfElements + i;
            if (Index<ElementCount)
            {
                ElementsList[i].Ini(Index, true);
            }else
            {
                ElementsList[i].Ini(0, false);
            }
        }
    }

    /// <summary>
    /// Same pooling and filling as the overload above, but the block index comes from the caller
    /// instead of InitIndex.
    /// </summary>
    public void Initialize(int ElementCount, int Index) {
        UpdateIndex = Index;
        if (ElementsList.Count == 0) {
            for (int i = 0; i < AmountOfElements; i++) {
                GameObject obj = Instantiate(ElementPrefab, Vector3.zero, Quaternion.identity);
                ElementsList.Add(obj.GetComponent<GroupElement>());
                ElementsList[i].transform.SetParent(transform);
                Vector2 pos = Vector2.zero;
                pos.y = 50 + 35 * i;
                pos.y *= -1;
                ElementsList[i].thisRect.anchoredPosition = pos;
                ElementsList[i].thisRect.localScale = Vector3.one;
            }
        }
        for (int i = 0; i < AmountOfElements; i++) {
            int elementIndex = UpdateIndex * AmountOfElements + i;
            if (elementIndex < ElementCount) {
                ElementsList[i].Ini(elementIndex, true);
            } else {
                ElementsList[i].Ini(0, false);
            }
        }
    }


}
