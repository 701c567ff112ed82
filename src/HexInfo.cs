/// <summary>
/// Serializable subclass of HexInfos that declares no members of its own.
/// </summary>
[System.Serializable]
public class HexInfo : HexInfos
{
}
