/*
 * Shows one army entry's icon, count and level, or hides the card when it is unused.
 */
using UnityEngine;
using UnityEngine.UI;

public class RushUserUnitCard : MonoBehaviour
{
    public Image Icon;
    public Text CountLabel;
    public Text LevelLabel;

    public void SetCard(RushUserUnit unit)
    {
        Icon.sprite = Storage.Instance.getUnitIco(unit.unit_id, true);
        CountLabel.text = unit.unitsCount.ToString();
        LevelLabel.text = unit.unit_level.ToString();
        // Filling a card also shows it.
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
