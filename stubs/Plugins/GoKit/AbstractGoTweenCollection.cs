// Replacement for the GoKit tween plugin: a tween made of other tweens, run one after another.
using System.Collections.Generic;

public abstract class AbstractGoTweenCollection : AbstractGoTween
{
    private readonly List<AbstractGoTween> items = new List<AbstractGoTween>();
    private int current;

    // The collection drives the tween from now on, not Go.
    protected void add(AbstractGoTween tween)
    {
        Go.removeTween(tween);
        items.Add(tween);
    }

    internal override TweenStep advance(float deltaTime)
    {
        if (current < items.Count && items[current].update(deltaTime))
        {
            current++;
        }
        return current < items.Count ? TweenStep.Running : TweenStep.Completed;
    }
}
