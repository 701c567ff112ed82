using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SwitchPanel of images that can also be greyed out.
/// </summary>
public class ImageSwitcher : SwitchPanel
{
    /// <summary>Normal look (true) or the grey material (false).</summary>
    public void SetActiveMaterial(bool isNormal)
    {
        foreach (GameObject obj in ObjectList)
        {
            Image image = obj.GetComponent<Image>();
            if (image != null)
            {
                image.material = isNormal ? null : Storage.Instance.grayMaterial;
            }
        }
    }
}
