/*
 * Shows one bonus entry with its level, name and icon, and can rescale the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusCard : MonoBehaviour {

    public Image ButtonIcon;
    public Text LevelLabel;
    public Text NameLabel;

    public int ID;

    public void SetScale(float scale)
    {
        // Only x and y scale; z stays 1.
        ButtonIcon.transform.localScale = new Vector3(scale, scale, 1);
    }

    public void SetInfo(int level,string n, Sprite icon)
    {
        LevelLabel.text = "" + level;
        NameLabel.text = n;
        // A null icon keeps the previous sprite; SetNativeSize resizes the image to the new
        // sprite's pixel size.
        if (icon != null)
        {
            ButtonIcon.sprite = icon;
            ButtonIcon.SetNativeSize();
        }
    }
}
