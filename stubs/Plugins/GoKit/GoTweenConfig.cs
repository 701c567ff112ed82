// Replacement for the GoKit tween plugin: what a tween changes, its ease and its completion handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal bool isFrom;
    internal Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
    {
        tweenProperties.Add(tweenProp);
        return this;
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false)
    {
        return addTweenProperty(new Vector2TweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative = false)
    {
        return addTweenProperty(new AnchoredPositionTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }
}
