/*
 * Tracks a quest group by quest IDs only: QuestList holds each member once, and AvaliableList
 * holds the IDs currently offered, in the order added and unchecked for repeats. Every Quest
 * object is looked up through BalanceController.Instance.GetQuest, so that controller must be
 * ready before the reset or navigation methods run.
 */
using System.Collections.Generic;

public class QuestGroup  {
	
    public int ID;
    public int DynamicID;
    public int ConditionalGroupID;
    public string _Name;
    public string _Description;
    public int ReputationMax; 	//max repuatation
    public int GenQuestMin;		//min random count generated
    public int GenQuestMax;		//max generated random count generated
    public List<int> QuestList = new List<int>();		//with any ReqProgressValue
    public List<int> AvaliableList = new List<int>(); 	//avaliable from range
    public int CurrentReputation;
    public bool Avaliable;
    
    public QuestGroup(){
        
    }
    
    public void AddQuest(Quest q){
        if (!QuestList.Contains(q.ID)){
            QuestList.Add(q.ID);
        }
    }
    
    public bool HasQuest(int id){
        if (QuestList.Contains(id)){
            return true;
        } else {
            return false;
        }
    }
    
    public bool HasAvaliableQuest(){		//quest that avaliable from list
        if (AvaliableList.Count > 0){
            return true;
        } else {
            return false;
        }
    }
    
    public void AddAvaliable(int ID){		//add quest to avaliable from available group
        AvaliableList.Add (ID);
    }
    
    public int GetAvaliableCount(){
        return AvaliableList.Count;
    }
    
    /// <summary>
    /// Clears Avaliable on each member quest the controller resolves, skipping null lookups, then
    /// empties the offered list.
    /// </summary>
    public void SetAllNotAvaliable(){
        foreach (int qid in QuestList) {
            Quest q = BalanceController.Instance.GetQuest(qid);
            if (q != null){
                q.Avaliable = false;
            }
        }
        AvaliableList.Clear();
    }
    
    public Quest GetLastAvaliableQuest(){
        if (AvaliableList.Count > 0){
            int index = AvaliableList[AvaliableList.Count - 1];
            Quest q = BalanceController.Instance.GetQuest(index);
            return q;
        }
        return null;
    }
    
     public Quest GetFirstAvaliableQuest(){
        if (AvaliableList.Count > 0){
            int index = AvaliableList[0];
            Quest q = BalanceController.Instance.GetQuest(index);
            return q;
        }
        return null;
    }
    
    
    /// <summary>
    /// Steps cyclically: with offered IDs [4, 7, 9], currentID 7 gives quest 9 and 9 wraps to quest
    /// 4; an ID that is not offered makes IndexOf return -1, so nextIndex is 0 and the first quest
    /// comes back.
    /// </summary>
    public Quest GetNextAvaliableQuest(int currentID){
        if (AvaliableList.Count > 0){
            int index = AvaliableList.IndexOf(currentID);
            int nextIndex = index + 1;
            if (nextIndex < AvaliableList.Count){
                int nextQuest = AvaliableList[nextIndex];
                return BalanceController.Instance.GetQuest(nextQuest);
            } else {
                return GetFirstAvaliableQuest();	//loop back
            }
        }
        return null;
    }
}
