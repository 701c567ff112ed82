/*
 * Base for pooled list rows. Ini shows or hides the row, stores its data index and calls the
 * virtual UpdateInfo, which subclasses such as ClanWarElement override to draw that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupElement : MonoBehaviour
{
    public RectTransform thisRect;
    private RectTransform Parent;
    public int index;
    // Use this for initialization
    void Start()
    {

    }

    public void Ini(int Index, bool isActive)
    {
        if (isActive)
        {
            gameObject.SetActive(true);
        }else
        {
            gameObject.SetActive(false);
        }
        index = Index;

        // UpdateInfo also runs for hidden rows, which Ini receives with index 0, so subclasses
        // redraw element 0 into a hidden row.
        UpdateInfo();
    }
    public virtual void UpdateInfo()
    {
    }
}
