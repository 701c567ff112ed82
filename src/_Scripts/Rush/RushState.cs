/// <summary>
/// Raid outcome: WIN and LOOSE for attacks, DEFENDED and REVENGE for defences.
/// </summary>
public enum RushState
{
    WIN,
    LOOSE,
    DEFENDED,
    REVENGE
}
