/// <summary>
/// Layer numbers (GameObject.layer).
/// </summary>
public enum Layers
{
    UI = 5
}
