// Replacement for the GoKit tween plugin: the base of tweens and tween collections.
using System;

public abstract class AbstractGoTween
{
    public bool autoRemoveOnComplete = true;

    private Action<AbstractGoTween> onCompleteHandler;
    private bool finished;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
    }

    public void play()
    {
        Go.addTween(this);
    }

    // Advances by deltaTime; true once finished, the completion handler having been called unless the target is gone.
    internal bool update(float deltaTime)
    {
        if (finished)
        {
            return true;
        }
        TweenStep step = advance(deltaTime);
        if (step == TweenStep.Running)
        {
            return false;
        }
        finished = true;
        if (step == TweenStep.Completed && onCompleteHandler != null)
        {
            onCompleteHandler(this);
        }
        return true;
    }

    internal abstract TweenStep advance(float deltaTime);
}

internal enum TweenStep
{
    Running,
    Completed,
    Dropped
}
