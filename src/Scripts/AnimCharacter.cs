/*
 * The fields serve two modes. With Controlled false, the own SkeletonAnimation plays and its
 * Complete event reaches AnimationFinishedIndep. With Controlled true, the skeleton is disabled,
 * and completions come either from Update counting Elapsed against AnimationDuration or from
 * ReferenceAnimFinished. Both paths end in CurrentHero.OnAnimFinished. SetAnimState maps a state
 * to an animation name, and SetAnimation builds the code and passes it to
 * BattleController.ChangeAnimation.
 */
using UnityEngine;

// Animated character of a unit (one projection). An independent character plays its own SkeletonAnimation and
// reports each completed animation to its HeroAI; a controlled one follows the example character that plays the
// same animation code ("Name.UnitType.Projection") and is told by BattleController when that example completes.
public class AnimCharacter : MonoBehaviour
{
    public Renderer Renderer;

    public int Projection = 1;
    public int UnitType = 1;
    public int UnitID;
    public bool IsExample;

    [System.NonSerialized]
    public HeroAI CurrentHero;

    // Length of one animation cycle when a controlled character has no example to follow.
    public float AnimationDuration = 1f;

    private string ExampleCode = string.Empty;
    private string CurrentCode = string.Empty;
    private string CurrentAnimName = string.Empty;
    private bool Controlled;
    private AnimCharacter Reference;
    private float TimeScale = 1f;
    private float BaseTimeScale = 1f;
    private float Elapsed;
    private bool Finished;
    private SkeletonAnimation anim;

    // The skeleton on this character's own object.
    public SkeletonAnimation Anim
    {
        get
        {
            if (anim == null)
            {
                // The component is cached after the first lookup; on an object without a
                // SkeletonAnimation it stays null and is looked up again on each access.
                anim = GetComponent<SkeletonAnimation>();
            }
            return anim;
        }
    }

    void Awake()
    {
        // A Renderer on this object replaces the one set in the Inspector; without one, the
        // Inspector value stays.
        Renderer own = GetComponent<Renderer>();
        if (own != null)
        {
            Renderer = own;
        }
        if (Anim != null)
        {
            Anim.Initialize(false);
            // The skeleton's starting speed is kept so that SetTime multiplies it, not a speed
            // that was already changed.
            BaseTimeScale = Anim.timeScale;
        }
    }

    void Update()
    {
        // The timer only stands in for real playback: independent characters and examples report
        // completions through Spine events instead.
        if (!Controlled || IsExample || CurrentHero == null || string.IsNullOrEmpty(CurrentAnimName))
        {
            return;
        }
        // While the character follows an example, completions come through ReferenceAnimFinished,
        // so the timer is skipped.
        if (Reference != null && Reference.IsExample)
        {
            return;
        }

        // Time is scaled by SetTime; with TimeScale 0, Elapsed does not grow and the hero gets no
        // completions.
        Elapsed += Time.deltaTime * TimeScale;
        if (Elapsed < AnimationDuration)
        {
            return;
        }
        if (IsLooping(CurrentAnimName))
        {
            // Subtracting the duration keeps the overflow. With AnimationDuration 1 and Elapsed
            // 1.3, the next cycle starts at 0.3, so cycles do not drift.
            Elapsed -= AnimationDuration;
            CurrentHero.OnAnimFinished(CurrentAnimName);
        }
        else if (!Finished)
        {
            // Finished makes a one-shot animation report only once, even though Elapsed stays past
            // the duration.
            Finished = true;
            CurrentHero.OnAnimFinished(CurrentAnimName);
        }
    }

    // An animation repeats while its state holds (as the examples loop: a melee unit strikes each cycle); death plays once.
    public static bool IsLooping(string animName)
    {
        return animName != "Dead";
    }

    public void SetExapleCode(string code)
    {
        ExampleCode = code;
        if (Anim != null && Anim.state != null)
        {
            // Removing the handler before adding it keeps a single subscription when the code is
            // set again.
            Anim.state.Complete -= ExampleAnimFinished;
            Anim.state.Complete += ExampleAnimFinished;
        }
    }

    void ExampleAnimFinished(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (BattleController.Instance != null)
        {
            // The completion is reported by code, not by character: BattleController receives only
            // ExampleCode.
            BattleController.Instance.AnimationFinished(ExampleCode);
        }
    }

    public string GetCode()
    {
        // An example answers with the code it plays for others; any other character answers with
        // the code last assigned.
        return IsExample ? ExampleCode : CurrentCode;
    }

    public void SetControlled(bool controlled)
    {
        Controlled = controlled;
        if (!controlled)
        {
            Reference = null;
        }
        if (Anim != null)
        {
            // Controlled characters disable the skeleton so that its own playback does not run
            // alongside the timer or the followed example.
            Anim.enabled = !controlled;
        }
    }

    public void SetReferenceExample(AnimCharacter example)
    {
        Reference = example;
    }

    public void AssignAnimName(string animName, string code)
    {
        // Every assignment restarts the cycle timer and the once-only flag and drops the followed
        // example, so SetReferenceExample must come after this call for the character to follow
        // one.
        CurrentAnimName = animName;
        CurrentCode = code;
        Elapsed = 0f;
        Finished = false;
        Reference = null;

        if (!Controlled && Anim != null)
        {
            bool loop = IsLooping(animName);
            Anim.loop = loop;
            // A different name is set through AnimationName; the same name is restarted directly
            // on track 0 with the loop flag.
            if (Anim.AnimationName != animName)
            {
                Anim.AnimationName = animName;
            }
            else if (Anim.state != null)
            {
                Anim.state.SetAnimation(0, animName, loop);
            }
        }
    }

    // The example this character follows has completed its animation.
    public void ReferenceAnimFinished()
    {
        // With TimeScale at 0 or below the follow signal is dropped, matching the timer, which
        // also stands still.
        if (!Controlled || CurrentHero == null || TimeScale <= 0f)
        {
            return;
        }
        CurrentHero.OnAnimFinished(CurrentAnimName);
    }

    // Handler of the own SkeletonAnimation's Complete event (subscribed by BattleController.ChangeAnimation).
    public void AnimationFinishedIndep(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (Controlled || CurrentHero == null)
        {
            return;
        }
        string animName = CurrentAnimName;
        // The name is taken from the track's current entry when there is one; otherwise the last
        // assigned name is reported.
        Spine.TrackEntry entry = state.GetCurrent(trackIndex);
        if (entry != null && entry.Animation != null)
        {
            animName = entry.Animation.Name;
        }
        CurrentHero.OnAnimFinished(animName);
    }

    public void SetTime(int time)
    {
        // The int becomes the speed factor for both the timer and the skeleton. SetTime(2) with a
        // base of 1 plays at 2, and SetTime(0) stops both.
        TimeScale = time;
        if (Anim != null)
        {
            Anim.timeScale = BaseTimeScale * time;
        }
    }

    public void SetProjection(int projection, int unitID, int team)
    {
        Projection = projection;
        UnitID = unitID;
    }

    public void SetAnimState(AnimationState state, int projection, bool independent)
    {
        string animName = "Idle";
        switch (state)
        {
            case AnimationState.Walk:
                animName = "Walk";
                break;
            case AnimationState.Shoot:
                // Shoot becomes Kick when the hero has no ammo; unit type 4 and characters without
                // a hero always shoot.
                animName = (UnitType == 4 || CurrentHero == null || CurrentHero.Ammo > 0) ? "Shoot" : "Kick";
                break;
            case AnimationState.Death:
                animName = "Dead";
                break;
            case AnimationState.Reload:
                animName = NextReload();
                break;
        }
        SetAnimation(animName, projection, independent);
    }

    // Type 3 has one reload animation; types 1 and 2 reload in three parts.
    string NextReload()
    {
        if (UnitType == 3)
        {
            return "Reload";
        }
        // Reload steps through Reload1, Reload2 and Reload3 by the current name; after Reload3, or
        // after any other name, it starts again at Reload1.
        if (CurrentAnimName == "Reload1")
        {
            return "Reload2";
        }
        if (CurrentAnimName == "Reload2")
        {
            return "Reload3";
        }
        return "Reload1";
    }

    public void SetAnimation(string animName, int projection, bool independent)
    {
        // Example: Walk for unit type 2 in projection 3 gives "Walk.2.3".
        string code = animName + "." + UnitType + "." + projection;
        BattleController.Instance.ChangeAnimation(this, code, animName, independent);
    }
}
