// Replacement for the GoKit tween plugin: the properties a tween moves (position, scale, anchored position, named float/Vector2).
using System;
using System.Reflection;
using UnityEngine;

// A value of a few floats moved from its start to its end; the start is read off the target when the tween starts.
public abstract class AbstractTweenProperty
{
    private readonly float[] givenValue;
    private readonly bool isRelative;
    private float[] start;
    private float[] end;

    protected AbstractTweenProperty(bool isRelative, params float[] givenValue)
    {
        this.isRelative = isRelative;
        this.givenValue = givenValue;
    }

    // A target that lacks the property leaves the property idle.
    internal void prepare(object target, bool isFrom)
    {
        if (!bind(target))
        {
            return;
        }
        float[] current = read();
        float[] given = new float[givenValue.Length];
        for (int i = 0; i < given.Length; i++)
        {
            given[i] = isRelative ? current[i] + givenValue[i] : givenValue[i];
        }
        start = isFrom ? given : current;
        end = isFrom ? current : given;
    }

    internal void apply(float t)
    {
        if (start == null)
        {
            return;
        }
        float[] value = new float[start.Length];
        for (int i = 0; i < value.Length; i++)
        {
            value[i] = start[i] + (end[i] - start[i]) * t;
        }
        write(value);
    }

    protected abstract bool bind(object target);

    protected abstract float[] read();

    protected abstract void write(float[] value);
}

public sealed class PositionTweenProperty : AbstractTweenProperty
{
    private readonly bool useLocalPosition;
    private Transform transform;

    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false)
        : base(isRelative, endValue.x, endValue.y, endValue.z)
    {
        this.useLocalPosition = useLocalPosition;
    }

    protected override bool bind(object target)
    {
        transform = target as Transform;
        return transform != null;
    }

    protected override float[] read()
    {
        Vector3 v = useLocalPosition ? transform.localPosition : transform.position;
        return new[] { v.x, v.y, v.z };
    }

    protected override void write(float[] value)
    {
        Vector3 v = new Vector3(value[0], value[1], value[2]);
        if (useLocalPosition)
        {
            transform.localPosition = v;
        }
        else
        {
            transform.position = v;
        }
    }
}

public sealed class ScaleTweenProperty : AbstractTweenProperty
{
    private Transform transform;

    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false)
        : base(isRelative, endValue.x, endValue.y, endValue.z)
    {
    }

    protected override bool bind(object target)
    {
        transform = target as Transform;
        return transform != null;
    }

    protected override float[] read()
    {
        Vector3 v = transform.localScale;
        return new[] { v.x, v.y, v.z };
    }

    protected override void write(float[] value)
    {
        transform.localScale = new Vector3(value[0], value[1], value[2]);
    }
}

public sealed class AnchoredPositionTweenProperty : AbstractTweenProperty
{
    private RectTransform rectTransform;

    public AnchoredPositionTweenProperty(Vector2 endValue, bool isRelative = false)
        : base(isRelative, endValue.x, endValue.y)
    {
    }

    protected override bool bind(object target)
    {
        rectTransform = target as RectTransform;
        Component component = target as Component;
        if (rectTransform == null && component != null)
        {
            rectTransform = component.GetComponent<RectTransform>();
        }
        return rectTransform != null;
    }

    protected override float[] read()
    {
        Vector2 v = rectTransform.anchoredPosition;
        return new[] { v.x, v.y };
    }

    protected override void write(float[] value)
    {
        rectTransform.anchoredPosition = new Vector2(value[0], value[1]);
    }
}

// A float property or field of the target, found by name.
public sealed class FloatTweenProperty : AbstractTweenProperty
{
    private readonly string propertyName;
    private NamedMember member;

    public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false)
        : base(isRelative, endValue)
    {
        this.propertyName = propertyName;
    }

    protected override bool bind(object target)
    {
        member = NamedMember.Find(target, propertyName, typeof(float));
        return member != null;
    }

    protected override float[] read()
    {
        return new[] { (float)member.Get() };
    }

    protected override void write(float[] value)
    {
        member.Set(value[0]);
    }
}

// A Vector2 property or field of the target, found by name.
public sealed class Vector2TweenProperty : AbstractTweenProperty
{
    private readonly string propertyName;
    private NamedMember member;

    public Vector2TweenProperty(string propertyName, Vector2 endValue, bool isRelative = false)
        : base(isRelative, endValue.x, endValue.y)
    {
        this.propertyName = propertyName;
    }

    protected override bool bind(object target)
    {
        member = NamedMember.Find(target, propertyName, typeof(Vector2));
        return member != null;
    }

    protected override float[] read()
    {
        Vector2 v = (Vector2)member.Get();
        return new[] { v.x, v.y };
    }

    protected override void write(float[] value)
    {
        member.Set(new Vector2(value[0], value[1]));
    }
}

// A public instance property (readable and writable) or field of a given type.
internal sealed class NamedMember
{
    private readonly object target;
    private readonly PropertyInfo property;
    private readonly FieldInfo field;

    private NamedMember(object target, PropertyInfo property, FieldInfo field)
    {
        this.target = target;
        this.property = property;
        this.field = field;
    }

    internal static NamedMember Find(object target, string name, Type type)
    {
        Type targetType = target.GetType();
        PropertyInfo property = targetType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        if (property != null && property.PropertyType == type && property.CanRead && property.CanWrite)
        {
            return new NamedMember(target, property, null);
        }
        FieldInfo field = targetType.GetField(name, BindingFlags.Public | BindingFlags.Instance);
        if (field != null && field.FieldType == type)
        {
            return new NamedMember(target, null, field);
        }
        return null;
    }

    internal object Get()
    {
        return property != null ? property.GetValue(target) : field.GetValue(target);
    }

    internal void Set(object value)
    {
        if (property != null)
        {
            property.SetValue(target, value);
        }
        else
        {
            field.SetValue(target, value);
        }
    }
}
