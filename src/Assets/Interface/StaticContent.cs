/*
 * Keeps the first instance as the static Instance and shows or hides VisibleObject; Start
 * activates this object and VisibleObject, then switches MainEventSystem off and on again.
 */
using UnityEngine;

public class StaticContent : MonoBehaviour
{
    public static StaticContent Instance;
    public GameObject VisibleObject;
    public GameObject MainEventSystem;

    private void Awake()
    {
        // Later instances leave the first one in place.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void Hide()
    {
        VisibleObject.SetActive(false);
    }
    public void Show()
    {
        VisibleObject.SetActive(true);
    }
    private void Start()
    {
        gameObject.SetActive(true);
        VisibleObject.SetActive(true);
        MainEventSystem.SetActive(false);
        MainEventSystem.SetActive(true);
    }
}
