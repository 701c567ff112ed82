// The chat tabs; ChatController and ChatWindow index their tab lists with (int)type - 1.
public enum ChatType
{
    /// <summary>
    /// Starts at 1, so (int)type - 1 maps General to index 0.
    /// </summary>
    General = 1,
    Locale = 2,
    Clan = 3
}
