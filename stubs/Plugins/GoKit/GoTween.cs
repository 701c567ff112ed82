// Replacement for the GoKit tween plugin: a tween of one target's properties over a duration.
using System;

public sealed class GoTween : AbstractGoTween
{
    private readonly object target;
    private readonly float duration;
    private readonly AbstractTweenProperty[] properties;
    private readonly GoEaseType easeType;
    private readonly bool isFrom;
    private bool started;
    private float elapsed;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        properties = config.tweenProperties.ToArray();
        easeType = config.easeType;
        isFrom = config.isFrom;
        setOnCompleteHandler(config.onCompleteHandler);
    }

    internal override TweenStep advance(float deltaTime)
    {
        // A destroyed engine object compares equal to null.
        UnityEngine.Object unityTarget = target as UnityEngine.Object;
        if (target == null || (!ReferenceEquals(unityTarget, null) && unityTarget == null))
        {
            return TweenStep.Dropped;
        }
        if (!started)
        {
            started = true;
            foreach (AbstractTweenProperty property in properties)
            {
                property.prepare(target, isFrom);
            }
        }
        elapsed += deltaTime;
        float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1f;
        float eased = ease(t);
        foreach (AbstractTweenProperty property in properties)
        {
            property.apply(eased);
        }
        return t >= 1f ? TweenStep.Completed : TweenStep.Running;
    }

    private float ease(float t)
    {
        switch (easeType)
        {
            case GoEaseType.SineOut:
                return (float)Math.Sin(t * Math.PI / 2);
            case GoEaseType.SineInOut:
                return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
            // Ease types other than the two sine ones run linear in this stub, while GoKit gives
            // each its own curve.
            default:
                return t;
        }
    }
}
