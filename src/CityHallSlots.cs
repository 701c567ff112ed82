/*
 * Fills a row of up to four slot images and a progress bar for count out of maxCount, which must
 * be at least 1 because it indexes spacingPos. Example: count 2 and maxCount 3 give a fill of
 * 0.67, two green slots and one blue, the fourth slot hidden, and spacing from spacingPos[2].
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotContainer : MonoBehaviour
{
    [SerializeField]
    private GridLayoutGroup grid;
    [SerializeField]
    private int[] spacingPos;

    public Image progressBar;


    public Sprite greenSprite;
    public Sprite blueSprite;

    public Image[] slots;

    public void setSlots(int count, int maxCount)
    {
        if (count > maxCount) count = maxCount;

        progressBar.fillAmount = (float)count / (float)maxCount;

       
        for (int i = 0; i < 4; i++)
            slots[i].gameObject.SetActive((i < maxCount));

        grid.spacing = new Vector2(spacingPos[maxCount - 1], 0f);

        for (int i = 0; i < maxCount; ++i)
        {
            
            slots[i].sprite = i < count ? greenSprite : blueSprite;
        }
    }
}
