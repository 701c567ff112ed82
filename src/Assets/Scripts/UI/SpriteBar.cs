/*
 * Draws a stepped progress bar by turning on the first N images in ImageList and hiding the rest,
 * with N capped at six.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteBar : MonoBehaviour {
    private int MaxProgress = 6;

    public List<Image> ImageList = new List<Image>();

    public void SetProgress(int progress)
    {
        if (progress > MaxProgress)
        {
            progress = MaxProgress;
        }

        // A zero or negative progress hides every image, because no index is below it.
        int n = 0;

        foreach (Image image in ImageList)
        {
            if (n < progress)
            {
                image.gameObject.SetActive(true);
            }
            else {
                image.gameObject.SetActive(false);
            }

            n++;
        }

    }

}
