/*
 * Binds rows of OnlineBuffer.Instance.TopLevelList to the group's TopRatingElement children;
 * ResetPosition returns the group to its initial index and place before it is filled again.
 */
using System.Collections.Generic;
using UnityEngine;

// Pooled group of rating rows; the group with UpdateIndex n shows rows n*AmountOfElements and on, 175 units below group n-1.
public class TopPlayersUpdateGroup : ElementUpdateGroup
{
    public void ResetPosition()
    {
        UpdateIndex = InitIndex;
        thisRect.anchoredPosition = new Vector2(0f, -175f * InitIndex);
    }

    public void Initialize()
    {
        Initialize(UpdateIndex);
    }

    public new void Initialize(int index)
    {
        List<RatingMember> list = OnlineBuffer.Instance.TopLevelList;
        int count = list != null ? list.Count : 0;
        Initialize(count, index);
        for (int i = 0; i < ElementsList.Count; i++)
        {
            TopRatingElement element = ElementsList[i] as TopRatingElement;
            if (element == null) continue;
            // With AmountOfElements 5, group 2's third element gets row 12. Rows past the end of
            // the list, or any row when there is no list, are shown empty.
            int row = index * AmountOfElements + i;
            if (row >= 0 && row < count)
                element.Ini(row, list[row], true);
            else
                element.Ini(row, null, false);
        }
    }
}
