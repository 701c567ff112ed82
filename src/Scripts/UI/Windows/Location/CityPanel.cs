/*
 * Holds the labels and ID of one city panel; LocationCard sets the ID after instantiating it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityPanel : MonoBehaviour
{
    public int ID;

    public Text CityName;
    public Text BuildingCount;
    public Text GoldCount;
    public Text CrystalCount;
}
