/// <summary>
/// Plain data pairing a user level with its maximum quest points.
/// </summary>
public class QuestPointLimit
{
	 public int ID;
   	 public int UserLevel;
    public int MaxQuestPoints;
    
    public QuestPointLimit(){
        
    }
}
