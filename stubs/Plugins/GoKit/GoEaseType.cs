// Replacement for the GoKit tween plugin: the eases the scripts ask for.
public enum GoEaseType
{
    Linear,
    SineOut,
    SineInOut
}
