using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Not enough army points" message: the free command points and what the unit needs.
/// </summary>
public class ArmyLimitWindow : MonoBehaviour
{
    public Text AvaliableLabel;
    public Text RequiredLabel;

    public void SetPoints(int avaliable, int required)
    {
        AvaliableLabel.text = avaliable.ToString();
        RequiredLabel.text = required.ToString();
    }
}
