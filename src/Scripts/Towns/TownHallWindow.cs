/*
 * Sets up the town hall window. Each time it is enabled, it plays its sound and refreshes every
 * card. It then sorts the array with the cards' CompareTo and moves each card's transform to the
 * index it sorted to, so the on-screen order follows the sort.
 */
using UnityEngine;

public class TownHallWindow : MonoBehaviour
{
    public static TownHallWindow Instance;

    [SerializeField] private TownHallBuilding[] buildings;

    [SerializeField] private Sprite[] townCardButtonSprites;

    [SerializeField] private SoundData soundData;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        UISound.PlaySoundData(soundData);

        UpdateCards();
    }

    private void UpdateCards()
    {
        for (var i = 0; i < buildings.Length; i++)
            buildings[i].UpdateInfo();

        // Must come after the UpdateInfo loop, because the comparison uses the status and level
        // that UpdateInfo sets.
        System.Array.Sort(buildings);

        for (var i = 0; i < buildings.Length; i++)
            buildings[i].transform.SetSiblingIndex(i);
    }

    public Sprite GetButtonSprite(bool isActive)
    {
        // false maps to index 0 and true to index 1.
        return townCardButtonSprites[System.Convert.ToInt32(isActive)];
    }

    public void Close()
    {
        Interface.Instance.CloseTownHallWindow();
    }
}
