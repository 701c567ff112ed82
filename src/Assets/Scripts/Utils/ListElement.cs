/*
 * Base class for rows in a UIList: SetData stores the row's Index and calls the virtual
 * UpdateInfo, which also runs on every enable. Press marks the row selected and calls
 * MakeSelected. Reset acts only on a selected row, clearing the flag and calling MakeReset, which
 * reapplies SetType(number) when BackImage is set.
 */
using UnityEngine;
using UnityEngine.UI;

using Kingdoms;

public class ListElement : MonoBehaviour
{
    public Image BackImage;
    public int Index = 0;
    bool selected = false;
    int ID = 0;
    public int number;
    void Awake()
    {

    }

    void OnEnable()
    {
        UpdateInfo();
    }

    public void SetData(int index)
    {
        Index = index;
        UpdateInfo();
    }

    public void Press()
    {
        selected = true;
        MakeSelected();
    }

    public virtual void MakeSelected()
    {
    }

    public virtual void MakeReset() {
        if (BackImage != null)
            SetType(number);
    }

    public void Reset()
    {
        if (selected)
        {
            selected = false;
            MakeReset();
        }
    }

    public virtual void SetType(int i) {
        number = i;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void UpdateInfo()
    {

    }
}
