using UnityEngine;

// Buff icon over a squad banner; it removes itself from the banner when its time is over.
public class BuffBehaviour : MonoBehaviour
{
    public int ID;
    public SpriteRenderer Icon;

    private BannerBehaviour Banner;

    public void Initialize(float duration, Sprite sprite, BannerBehaviour banner)
    {
        Banner = banner;
        if (Icon != null)
        {
            Icon.sprite = sprite;
        }
        CancelInvoke("Expire");
        Invoke("Expire", duration);
    }

    void Expire()
    {
        if (Banner != null)
        {
            Banner.RemoveBuff(this);
        }
        Destroy(gameObject);
    }
}
