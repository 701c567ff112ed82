using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankWindow : MonoBehaviour
{
    /// <summary>
    /// These are scene references only. This class fills none of them itself.
    /// </summary>
    public ProgressBar BigProgressBar;

    public Image RankIcon1;
    public Image RankIcon2;

    public Text ProgressText;
    public Text RankName;

    public List<RankCard> RankCardList = new List<RankCard>();
    public List<RankCard> TaskCardList = new List<RankCard>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
