/*
 * On Start, instantiates rowCount copies of CityPrefab under CardRoot in one vertical column. It
 * numbers them from 1 and appends each CityPanel to CardList. Calling LoadCards again adds another
 * full set.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationCard : MonoBehaviour
{
    public GameObject CityPrefab;
    private readonly Vector3 CardInitPos = new Vector3(0, 40.5f, 0);
    public List<CityPanel> CardList = new List<CityPanel>();
    public GameObject CardRoot;
    private float offsetX;
    /// <summary>
    /// Each row moves down 28 units, so rows sit at y 40.5, 12.5, -15.5 and so on.
    /// </summary>
    private readonly float offsetY = -28;

    private readonly int rowCount = 10;

    // Use this for initialization
    private void Start()
    {
        LoadCards();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void LoadCards()
    {
        var curCardPos = CardInitPos;
        var id = 1;
        for (var i = 0; i < rowCount; i++)
        {
            var curCard = Instantiate(CityPrefab, curCardPos, Quaternion.identity);
            curCard.transform.SetParent(CardRoot.transform);
            // After reparenting, the prefab scale and position are set again so they are relative
            // to CardRoot.
            curCard.transform.localScale = CityPrefab.transform.localScale;
            curCard.transform.localPosition = curCardPos;

            var panel = curCard.GetComponent<CityPanel>();

            panel.ID = id;
            CardList.Add(panel);

            curCardPos.y += offsetY;
            id++;
        }
    }
}
