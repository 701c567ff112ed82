/*
 * A scrolling list of league members, shared through the static Instance so each LeagueCard can
 * read the top-three backgrounds. Start sets the vertical layout (38 units apart, 7 visible) and
 * reloads the list whenever LeagueController raises OnLeagueUpdate. Each enable scrolls back to
 * the top, reloads, and asks the server for fresh tournament data.
 */
using UnityEngine;

using Kingdoms;
using UnityEngine.UI;

public class LeagueTopList : UIList
{
    public static LeagueTopList Instance;
    public Sprite Place1Back;
	public Sprite Place2Back;
	public Sprite Place3Back;
    public float LastUpdateTime;

    public Vector3 ListTopDefaut = Vector3.zero;
    Vector3 StartPos = new Vector3(-95f, 96.2f, 0f);
    float OffsetY = 38;   
    int visible_count = 7;
    int TempCount = 10;

    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        SetParametersVertical(StartPos, OffsetY, visible_count);
        UpdateList();
        LeagueController.OnLeagueUpdate += UpdateList;
    }

    void OnEnable()
    {
        ResetList();
        UpdateList();
        ServerController.Instance.UpdateTournament();
    }

    public void OnScroll(Vector2 dir)
    {
        OnScroll(dir, LeagueController.Instance.GetMemberCount());
    }

    void UpdateList()
    {
        int count = LeagueController.Instance.GetMemberCount();
        Load(count);

        LastUpdateTime = Time.time;
    }

    void FixedUpdate()
    {
        // LastUpdateTime is reset only in UpdateList, so after 20 seconds the request repeats on
        // each fixed step until the list reloads.
        if (Time.time - LastUpdateTime >= 20f)
        {
            ServerController.Instance.UpdateTournament();
        }
    }

    void ResetList()
    {
        SlideObject.transform.localPosition = ListTopDefaut;
    }
}
