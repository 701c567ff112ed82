using UnityEngine;

// Pooled group of clan rows (ClanListElement) of the search or top list; group n shows rows n*AmountOfElements and on, 175 units below group n-1.
public class ClanListUpdateGroup : ElementUpdateGroup
{
    public ClanListType ListType;

    public void Initialize(ClanListType type)
    {
        ListType = type;
        thisRect.anchoredPosition = new Vector2(0f, -175f * InitIndex);
        Initialize(type == ClanListType.Search ? ClanController.Instance.getSearchCount() : ClanController.Instance.getStatisticCount());
    }
}
