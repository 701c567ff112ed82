/// <summary>
/// Timeline entry holding a static event id, a unix time and the source event's index.
/// </summary>
public class ExpeditionMessage
{
    public int expeditionID;
    public int time;
    public int eventNumber;
}
