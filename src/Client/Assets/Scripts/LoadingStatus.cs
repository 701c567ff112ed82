/*
 * Counts pending requests: each StartLoading shows the spinner, and the spinner hides only once
 * every start is matched by a stop.
 */
using UnityEngine;

/// <summary>
/// Spinner shown while server requests are pending.
/// </summary>
public class LoadingStatus : MonoBehaviour
{
    public GameObject Spinner;

    private int pending;

    void Awake()
    {
        Spinner.SetActive(false);
    }

    public void StartLoading()
    {
        pending++;
        Spinner.SetActive(true);
    }

    public void StopLoading()
    {
        // Extra stops are ignored, so the count never goes below zero.
        if (pending > 0)
        {
            pending--;
        }
        if (pending == 0)
        {
            Spinner.SetActive(false);
        }
    }
}
