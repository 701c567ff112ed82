/// <summary>
/// A language of the game (Storage.LanguageDictionary): its system name, shown name and locale key.
/// </summary>
public class Language
{
    public string SystemKey;
    public string Name;
    /// <summary>
    /// Plain data that is filled elsewhere; nothing here checks the fields.
    /// </summary>
    public string Key;
}
