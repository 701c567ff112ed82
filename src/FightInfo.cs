/// <summary>
/// One fight record; FightComparer sorts these newest first by timestamp, then by ID.
/// </summary>
public class FightInfo
{
    public int ID;
    public int attacker_id;
    public int defender_id;
    public int isWin;
    public int timestamp;
    public int ClanWarID;
}
