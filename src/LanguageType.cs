/// <summary>
/// Language codes compared with MainController.CurrentLanguage; the full list is Languages.
/// </summary>
public enum LanguageType
{
    Arabic = Languages.Arabic
}
