using UnityEngine;

/// <summary>
/// Hire progress above a barracks building: time left, progress line and the unit in hire.
/// </summary>
public class HireBar : MonoBehaviour
{
    public GameObject Bar;
    public TextMesh TimerLabel;
    public Transform ProgressLine;
    public SpriteRenderer UnitIcon;

    public void SetVisible(bool value)
    {
        Bar.SetActive(value);
    }

    public void SetTime(string timer)
    {
        TimerLabel.text = timer;
    }

    public void SetProgress(float value)
    {
        // The value is clamped to 0..1 and scales only x, so the line grows from its pivot.
        ProgressLine.localScale = new Vector3(Mathf.Clamp01(value), 1f, 1f);
    }

    public void SetHireUnit(int unitID)
    {
        UnitIcon.sprite = Storage.Instance.getUnitIco(unitID, true);
    }
}
