// A player in a list (clan members derive from it; league members are plain Members).
public class Member
{
    public int PlayerID;
    public string _Name = string.Empty;
    public int Rank;
    public int Glory;
    public int Wins;
    public int Losses;
    public int Rewarded;
    public int FightPerformed;
    public UserProfile CurrentProfile;

    public string GetName()
    {
        return string.IsNullOrEmpty(_Name) ? PlayerID.ToString() : TextController.ApplyRTL(_Name);
    }
}
