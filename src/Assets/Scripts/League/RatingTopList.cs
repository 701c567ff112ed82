/*
 * A scrolling list for player ratings, shared through the static Instance so RatingCard can read
 * the top-three backgrounds. Start sets the vertical layout (38 units apart, 7 visible), and each
 * enable scrolls back to the top.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class RatingTopList : UIList
{
    public static RatingTopList Instance;
    public Sprite Place1Back;
	public Sprite Place2Back;
	public Sprite Place3Back;

    public Vector3 ListTopDefaut = Vector3.zero;
    Vector3 StartPos = new Vector3(-95f, 93.9f, 0f);
    float OffsetY = 38;   
    int visible_count = 7;
    int TempCount = 12;

    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        SetParametersVertical(StartPos, OffsetY, visible_count);
        UpdateList();
    }

    void OnEnable()
    {
        ResetList();
        UpdateList();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnScroll(Vector2 dir)
    {
        // Scrolling is bounded by the fixed TempCount of 12 rather than by the loaded data.
        OnScroll(dir, TempCount);
    }
    
    void UpdateList()
    {
    }

    void ResetList()
    {
        SlideObject.transform.localPosition = ListTopDefaut;
    }
}
