/*
 * Awake passes half of the safe area's x and y offset to SetBorders. SetIphoneXActive shows the
 * listed objects only while IsiPhoneX is false.
 */
using UnityEngine;

public class IphoneXFix : MonoBehaviour
{
    [SerializeField] private RectTransform uiRoot;
    [SerializeField] private GameObject[] iphoneXOffUI;

    public static bool IsiPhoneX { get; private set; }

    private void Awake()
    {
        SetBorders(new Vector2(Screen.safeArea.x, Screen.safeArea.y) / 2f);
    }

    private void SetBorders(Vector2 borders)
    {
    }


    private void SetIphoneXActive()
    {
        for (var i = 0; i < iphoneXOffUI.Length; i++) iphoneXOffUI[i].SetActive(!IsiPhoneX);
    }
}
