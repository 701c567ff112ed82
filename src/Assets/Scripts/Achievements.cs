/// <summary>
/// The game-service achievements (GameServiceController.CheckAchievment).
/// </summary>
public class Achievements
{
    public enum AchieventsType
    {
        CHAMPION,
        CONQUEROR,
        BUILDER,
        WARLORD,
        GENERAL
    }
}
