using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of one unit type in the defence army: icon, number of soldiers, level.
/// </summary>
public class ArmySlot : MonoBehaviour
{
    public Image Icon;
    public Text CountLabel;
    public Text LevelLabel;

    public void Ini(int unitID, int count, int level)
    {
        // Icon, CountLabel and LevelLabel must be assigned before Ini is called.
        Icon.sprite = Storage.Instance.getUnitIco(unitID, true);
        CountLabel.text = count.ToString();
        LevelLabel.text = level.ToString();
    }
}
