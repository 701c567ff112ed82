/// <summary>
/// Language codes (MainController.CurrentLanguage, Storage.LanguageDictionary keys).
/// </summary>
public enum Languages
{
    /// <summary>
    /// Starts at 1. FontSizeFix compares CurrentLanguage against Russian, which is 1.
    /// </summary>
    Russian = 1,
    English,
    German,
    French,
    Spanish,
    Korean,
    Chinese,
    Japanese,
    Italian,
    Ukrainian,
    Portuguese,
    Polish,
    Dutch,
    Arabic
}
