// Replacement for the Spine-Unity runtime: SkeletonAnimation (global namespace), holding the animation played on track 0
// and advancing its AnimationState in the frame loop.
using System;
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
    // Project additions: atlas offset and scale of the big-atlas mode.
    public float AtlasPosX;
    public float AtlasPosY;
    public float ScaleX = 1;
    public float ScaleY = 1;

    public bool loop = true;
    public float timeScale = 1;

    [NonSerialized]
    public Spine.AnimationState state;

    [SerializeField]
    private string _animationName;

    public string AnimationName
    {
        get { return _animationName; }
        set
        {
            if (_animationName == value)
            {
                return;
            }
            _animationName = value;
            if (state == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                state.ClearTrack(0);
            }
            else
            {
                state.SetAnimation(0, value, loop);
            }
        }
    }

    // A new state (its handlers dropped) when overwrite is asked or none exists yet; it starts the set animation.
    public void Initialize(bool overwrite)
    {
        if (state != null && !overwrite)
        {
            return;
        }
        state = new Spine.AnimationState();
        if (!string.IsNullOrEmpty(_animationName))
        {
            state.SetAnimation(0, _animationName, loop);
        }
    }

    private void Awake()
    {
        Initialize(false);
    }

    private void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
