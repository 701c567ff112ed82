/*
 * Small academy card that shows a unit icon, using the false flag of Storage.getUnitIco, and
 * reports clicks to AcademiaWindow.SelectBottomCard, which only logs the ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class AcademiaCardTimer : MonoBehaviour
{
    public Image HeroIcon;
    public int ID;
    public Text TimerLabel;
    public int UnitType = 1;

    private void Start()
    {
    }

    public void SetUnitType(int type)
    {
        UnitType = type;
    }

    public void UpdateInfo()
    {
        HeroIcon.sprite = Storage.Instance.getUnitIco(ID, false);
        HeroIcon.SetNativeSize();
    }

    public void PressCard()
    {
        AcademiaWindow.Instance.SelectBottomCard(ID);
    }
}
