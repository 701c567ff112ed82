using UnityEngine;
using UnityEngine.UI;

public class RankCard : MonoBehaviour
{
    public Text Description;
    public Text ProgressLabel;
    public Image RankIcon;
    public Image ProgressBarImage;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetProgress(float value)
    {
        // Image.fillAmount clamps the value to the range 0 to 1.
        ProgressBarImage.fillAmount = value;
    }
}
