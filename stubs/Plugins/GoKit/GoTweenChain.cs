// Replacement for the GoKit tween plugin: a chain of tweens played in order.
public sealed class GoTweenChain : AbstractGoTweenCollection
{
    public GoTweenChain append(AbstractGoTween tween)
    {
        add(tween);
        return this;
    }
}
