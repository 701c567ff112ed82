/*
 * One reward line that shows its amount and hides itself when the amount is zero or negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyChestReward : MonoBehaviour
{
    [SerializeField]
    private Text count;

    public void SetData(int amount)
    {
        gameObject.SetActiveSafe(amount > 0);
        count.text = amount.ToString();
    }
}
