// Replacement for the GoKit tween plugin: Go, the component that runs the tweens each frame.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    private static Go instance;
    private readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    // Made on first use, on its own object that scene loads keep.
    private static Go Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("GoKit");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<Go>();
            }
            return instance;
        }
    }

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    // Runs from the config's values to the target's current ones.
    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        config.isFrom = true;
        return to(target, duration, config);
    }

    public static void addTween(AbstractGoTween tween)
    {
        if (!Instance.tweens.Contains(tween))
        {
            Instance.tweens.Add(tween);
        }
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        if (instance != null)
        {
            instance.tweens.Remove(tween);
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        foreach (AbstractGoTween tween in tweens.ToArray())
        {
            if (tweens.Contains(tween) && tween.update(deltaTime) && tween.autoRemoveOnComplete)
            {
                tweens.Remove(tween);
            }
        }
    }
}
