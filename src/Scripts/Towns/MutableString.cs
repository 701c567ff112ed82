/*
 * Wraps one StringBuilder. Each Add appends and returns the same object, so calls chain, and Build
 * or ToString returns the text so far without clearing it.
 */
using System.Text;

/// <summary>
/// Fluent string builder: MutableString.Start.Add(a).Add(b).Build().
/// </summary>
public class MutableString
{
    private readonly StringBuilder builder = new StringBuilder();

    public static MutableString Start
    {
        // Each read of Start creates a new builder, so separate chains do not share text.
        get { return new MutableString(); }
    }

    public MutableString Add(string value)
    {
        builder.Append(value);
        return this;
    }

    public MutableString Add(object value)
    {
        builder.Append(value);
        return this;
    }

    public string Build()
    {
        return builder.ToString();
    }

    public override string ToString()
    {
        return Build();
    }
}
