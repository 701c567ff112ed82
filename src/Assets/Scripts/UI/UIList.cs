/*
 * A scrollable list of pooled ListElement cards inside a ScrollRect, laid out vertically or
 * horizontally. A caller first sets the geometry with SetParametersVertical or
 * SetParametersHorizontal, then calls Load. Load creates or reactivates cards at fixed offsets,
 * fills the first N with data, and computes scroll limits from the slide object's starting
 * position. OnScroll stops or clamps the slide object at those limits, and OnPress raycasts under
 * the pointer to pick a card, highlight it and raise OnSelect. A fast scroll blocks presses until
 * the next mouse-down.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIList : MonoBehaviour
{
    /// <summary>
    /// Pool of cards: it only grows, and cards beyond the current count are hidden rather than
    /// destroyed.
    /// </summary>
    [HideInInspector]
    public List < ListElement > CardList = new List < ListElement > ();

    protected enum ListType
    {
        Vertical,
        Horizontal,
        Mixed
    }

    protected Vector3   TopPosition;
    protected Vector3   LeftPosition;

    protected Vector3 SlideObjMin;

    protected float     offset;

    protected float     offsetRight = 0;
    protected float     offsetBottom = 0;

    /// <summary>
    /// Number of cards that fit in view; when there are no more members than this, the list does
    /// not scroll.
    /// </summary>
    protected int       VisibleCount;
    /// <summary>
    /// Local position of the slide object when the parameters were set; it is the rest position and
    /// the origin of both scroll limits.
    /// </summary>
    protected Vector3   InitPos;

    public System.Action <ListElement> OnSelect;

    public GameObject   CardPrefab;

    /// <summary>
    /// Vertical limits let the slide object move up from DefaultBottom to MaxBottom; both are set
    /// only in UpdateList.
    /// </summary>
    protected float     DefaultBottom;
    protected float     MaxBottom;

    protected float     DefaultX;
    protected float     MaxX;

    /// <summary>
    /// Member count from the last UpdateList; the scroll clamps test this value, not the count
    /// passed to OnScroll.
    /// </summary>
    protected int       member_count = 0;
    /// <summary>
    /// Velocity magnitude above which a scroll counts as a drag and blocks the next press.
    /// </summary>
    private float ScrollSensity = 50;

    private Vector2   ScrollSpeed = Vector2.zero;

    private bool        AllowPress = true;

    public bool         IsAllowPress() { return AllowPress;}

    public bool         FixedSize = true;

    public void         SetAllowPress( bool value ) { AllowPress = value; }

    public void SetRightOffset (float dist) {
        offsetRight = dist;
    }
    public void SetBottomOffset (float dist) {
        offsetBottom = dist;
    }

    public GameObject   SlideObject;
    public ScrollRect   SlideArea;
    public GameObject   SelectedMember;

    protected bool      Initialized = false;
    protected int       MemberCount;
    protected bool      UseMathClamp;

    protected ListType  Type;

    public void SetParametersVertical ( Vector3 Top, float card_offset, int visible_members ) {
        Type = ListType.Vertical;
        InitPos = SlideObject.transform.localPosition;

        TopPosition = Top;

        offset = card_offset;
        VisibleCount = visible_members;
        Initialized = true;
    }

    public void SetParametersHorizontal ( Vector3 Left, float card_offset, int visible_members ) {
        Type = ListType.Horizontal;
        InitPos = SlideObject.transform.localPosition;

        LeftPosition = Left;

        offset = card_offset;
        VisibleCount = visible_members;
        Initialized = true;
    }

    /// <summary>
    /// Does nothing until a SetParameters method has run. Cards are created and laid out before
    /// UpdateList fills them and derives the limits from InitPos.
    /// </summary>
    public virtual void Load ( int memberCount ) {
        if ( Initialized ) {
            MemberCount = memberCount;
            LoadList(memberCount);
            UpdateList(memberCount);
        }
    }

    /// <summary>
    /// Ignored after a fast scroll; Update re-enables presses on the next left mouse-down.
    /// </summary>
    public virtual void OnPress () {
        if ( AllowPress ) {
            var go = GetSelectedObject();

            if( go != null ) {
                LogController.Log("Select 0", LogController.LogType.Info);

                SelectedMember = go;
                Select(go.GetInstanceID());
                if ( OnSelect != null ) {
                        OnSelect(SelectedMember.GetComponent < ListElement >());
                    }
            }
        }
    }

    public void ResetAll () {
        // Resets every card whose instance ID is not -1, clearing the selection.
        Select(-1);
    }


    void Select ( int id ) {
        foreach ( ListElement item in CardList ) {
            if ( item.gameObject.GetInstanceID() == id ) {
                item.Press();
            }
            else {
                item.Reset();
            }
        }
    }

    void Update () {
        if ( Input.GetMouseButtonDown(0) )
            AllowPress = true;
    }

    /// <summary>
    /// Returns the first object under the pointer, in EventSystem raycast order, that carries a
    /// ListElement, or null if there is none.
    /// </summary>
    GameObject GetSelectedObject () {
        PointerEventData pointer = new PointerEventData(EventSystem.current);

        pointer.position = Input.mousePosition;

        List < RaycastResult > results = new List < RaycastResult >();

        EventSystem.current.RaycastAll(pointer, results);
        foreach ( var result in results ) {
            if ( result.gameObject.GetComponent < ListElement >() ) {
                return result.gameObject;
            }
        }
        return null;
    }

    public float            GetEndRightPosition () {
        // Throws when CardList is empty, since the index becomes -1.
        var last_card = CardList[CardList.Count - 1];
        return last_card.transform.localPosition.x;
    }


    protected virtual void  VerticalScroll ( Vector2 dir, int memberCount ) {
        // The passed direction is replaced by the scroll area's current velocity.
        dir = SlideArea.velocity;

        float size = offset * memberCount;

        // Dragging up past MaxBottom stops the scroll and pins Y at MaxBottom; dragging down below
        // DefaultBottom stops it and snaps the whole position back to InitPos.
        if ( member_count > VisibleCount ) {
            if ( dir.y > 0 ) {
                if ( SlideObject.transform.localPosition.y >= MaxBottom ) {
                    SlideArea.StopMovement();
                    var pos = SlideObject.transform.localPosition;
                    pos.y = MaxBottom;
                    SlideObject.transform.localPosition = pos;
                }
            }
            else
                if ( dir.y < 0 ) {
                if ( SlideObject.transform.localPosition.y <= DefaultBottom ) {
                    SlideArea.StopMovement();
                    SlideObject.transform.localPosition = InitPos;
                }
            }
        }
    }

    public void     HorizontalScroll ( Vector2 dir, int memberCount ) {
        if ( !UseMathClamp ) {
            dir = SlideArea.velocity;

            if ( member_count > VisibleCount ) {
                // Moving right past DefaultX pins X there, and moving left past MaxX pins it at
                // MaxX.
                if ( dir.x > 0 ) {
                    if ( SlideObject.transform.localPosition.x >= DefaultX ) {
                        SlideArea.StopMovement();
                        var pos = SlideObject.transform.localPosition;
                        pos.x = DefaultX;
                        SlideObject.transform.localPosition = pos;
                    }
                }
                else
                    if ( dir.x < 0 ) {
                    if ( SlideObject.transform.localPosition.x <= MaxX ) {
                        SlideArea.StopMovement();

                        var pos = SlideObject.transform.localPosition;
                        pos.x = MaxX;
                        SlideObject.transform.localPosition = pos;
                    }
                }
            }
        } else {
            var end = GetEndRightPosition();
            LogController.Log(end, LogController.LogType.Info);
            var pos = SlideObject.transform.localPosition;
            // Keeps X between SlideObjMin.x minus the last card's X and SlideObjMin.x; e.g. 0 and
            // a last card at 600 allow -600 to 0.
            pos.x = Mathf.Clamp( SlideObject.transform.localPosition.x,  SlideObjMin.x - end , SlideObjMin.x );
            SlideObject.transform.localPosition = pos;
        }
    }

    public void     OnScroll ( Vector2 dir, int memberCount ) {
        // A fast scroll marks the gesture as a drag, so the following press does not select a
        // card.
        if ( SlideArea.velocity.magnitude > ScrollSensity )
            AllowPress = false;

        // With too few members to scroll, the list is held at its rest position. The Mixed type
        // gets no clamping.
        if ( memberCount <= VisibleCount ) {
            SlideArea.StopMovement();
            SlideObject.transform.localPosition = InitPos;
            return;
        }

        if ( Type == ListType.Vertical ) {
            VerticalScroll( dir, memberCount );
        }
        else
            if ( Type == ListType.Horizontal ) {
            HorizontalScroll( dir, memberCount );
        }
    }

    protected virtual void LoadList ( int memberCount ) {
        // Existing cards are only reactivated and keep their first positions; cards are
        // instantiated only for indices past CardList.Count.
        var delta = CardList.Count;
        var count = memberCount;

        var center = new Vector3();

        if ( Type == ListType.Vertical )
            center = TopPosition;
        else
            center = LeftPosition;

        for ( int i = 0; i < count; i ++ ) {
            if ( i + 1 > delta ) {
                // New cards are placed along the axis from the start point; e.g. with Top y 0 and
                // offset 100, vertical cards land at y 0, -100 and -200.
                var go = Instantiate(CardPrefab, center, Quaternion.identity) as GameObject;
                go.transform.SetParent(SlideObject.transform);
                if( FixedSize )
                    go.transform.localScale = Vector3.one;
                else
                    go.transform.localScale = CardPrefab.transform.localScale;

                go.transform.localPosition = center;

                var element = go.GetComponent < ListElement >();
                if ( Type == ListType.Vertical ) {
                    // Vertical lists alternate element types, 1 for even indices and 0 for odd;
                    // horizontal ones always use 0.
                    if ( i % 2 == 0 ) {
                        element.SetType(1);
                    }
                    else
                        element.SetType(0);
                }
                else {
                    element.SetType(0);
                }

                CardList.Add(element);
            }
            // Every card up to memberCount is activated here; UpdateCards then shows or hides each
            // one by count.
            CardList[i].gameObject.SetActive(true);

            if ( Type == ListType.Vertical ) {
                center.y -= offset;
            }
            else
                if ( Type == ListType.Horizontal ) {
                center.x += offset;
            }
        }
    }

    public virtual void UpdateCards ( int member_count ) {
        int i = 0;
        // The first member_count cards get data index i and are shown; the rest are hidden if
        // still active.
        foreach ( var item in CardList ) {
            if ( i < member_count ) {
                item.SetData(i);
                item.Show();
            }
            else
                if ( item.gameObject.activeSelf ) {
                item.Hide();
            }
            i ++;
        }
    }

    public float            GetBottomY () {
        // E.g. top y 0, 5 visible cards and offset 100 give -500.
        return TopPosition.y - ( VisibleCount * offset );
    }

    public float            GetShift () {
        return SlideObject.transform.localPosition.y;
    }

    protected virtual void UpdateList ( int memberCount ) {
        UpdateCards(memberCount);
        this.member_count = memberCount;

        // Number of members beyond the visible ones, never negative; it sets how far the list may
        // scroll.
        var count = member_count - VisibleCount;
        if ( count < 0 )
            count = 0;

        DefaultBottom = InitPos.y;
        DefaultX = InitPos.x;

        if ( Type == ListType.Vertical ) {
            // E.g. 8 members, 5 visible, offset 100, InitPos.y 0 and bottom offset 20 give a
            // MaxBottom of 320.
            MaxBottom = DefaultBottom + count * offset + offsetBottom;
        }
        else
            if ( Type == ListType.Horizontal ) {
            // With the same counts and a right offset of 20, MaxX is InitPos.x minus 320.
            MaxX = DefaultX - ( count * offset + offsetRight );
        }
    }
}
