using UnityEngine;

/// <summary>
/// Pooled "construction finished" effect: shown over a building, hides itself after Duration seconds.
/// </summary>
public class BuildEndFX : MonoBehaviour
{
    public float Duration = 2f;

    public void Play(CapitalBuildingObject building)
    {
        transform.position = building.transform.position;
        gameObject.SetActive(true);
        // Cancelling first makes a replay run the full Duration instead of hiding on the earlier
        // timer.
        CancelInvoke("Stop");
        Invoke("Stop", Duration);
    }

    void Stop()
    {
        gameObject.SetActive(false);
    }
}
