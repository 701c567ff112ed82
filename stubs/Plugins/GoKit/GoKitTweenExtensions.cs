// Replacement for the GoKit tween plugin: the Transform shortcuts.
using UnityEngine;

public static class GoKitTweenExtensions
{
    public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().addTweenProperty(new PositionTweenProperty(endValue, isRelative)));
    }

    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().addTweenProperty(new PositionTweenProperty(endValue, isRelative, true)));
    }
}
