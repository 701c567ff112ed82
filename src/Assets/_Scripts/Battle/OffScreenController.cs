/*
 * Keeps one border icon for each registered squad target. After each frame's movement, an icon is
 * shown only while its target is off screen, and it is pinned to the screen edge nearest the
 * target. Once a target is destroyed or inactive, its icon and entry are removed. Instance is set
 * in Awake so that other code can register targets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Indicators at the screen border that point at squad banners outside the view.
public class OffScreenController : MonoBehaviour
{
    public static OffScreenController Instance;

    public GameObject IndicatorPrefab;
    public Transform IndicatorRoot;
    public float BorderOffset = 40f;

    class Indicator
    {
        public Transform Target;
        public GameObject Icon;
    }

    private List<Indicator> Indicators = new List<Indicator>();

    void Awake()
    {
        Instance = this;
    }

    public void InitializeSquadIndicator(int ID, int Type, int Team, Transform target)
    {
        // Icons start hidden, and LateUpdate decides their visibility on the next frame.
        GameObject icon = Instantiate(IndicatorPrefab, Vector3.zero, Quaternion.identity);
        icon.transform.SetParent(IndicatorRoot);
        Image image = icon.GetComponent<Image>();
        if (image != null)
        {
            image.sprite = BattleStorage.Instance.GetBannerIcon(Type, Team);
        }
        icon.SetActive(false);

        Indicator indicator = new Indicator();
        indicator.Target = target;
        indicator.Icon = icon;
        Indicators.Add(indicator);
    }

    void LateUpdate()
    {
        // The loop runs backward so that RemoveAt does not skip the next entry.
        for (int i = Indicators.Count - 1; i >= 0; i--)
        {
            Indicator indicator = Indicators[i];
            if (indicator.Target == null || !indicator.Target.gameObject.activeInHierarchy)
            {
                Destroy(indicator.Icon);
                Indicators.RemoveAt(i);
                continue;
            }

            Vector3 screen = Camera.main.WorldToScreenPoint(indicator.Target.position);
            // For a target behind the camera the projected point is mirrored, so the icon sits on
            // the side where the target really is, not on the opposite side.
            if (screen.z < 0f)
            {
                screen.x = Screen.width - screen.x;
                screen.y = Screen.height - screen.y;
            }

            // A point behind the camera always counts as off screen, even when its mirrored x and
            // y fall inside the screen.
            bool onScreen = screen.z > 0f && screen.x >= 0f && screen.x <= Screen.width && screen.y >= 0f && screen.y <= Screen.height;
            indicator.Icon.SetActive(!onScreen);
            if (!onScreen)
            {
                // BorderOffset keeps the icon inside the screen; e.g. x = -300 on a screen 1920
                // wide becomes 40.
                screen.x = Mathf.Clamp(screen.x, BorderOffset, Screen.width - BorderOffset);
                screen.y = Mathf.Clamp(screen.y, BorderOffset, Screen.height - BorderOffset);
                screen.z = 0f;
                indicator.Icon.transform.position = screen;
            }
        }
    }
}
