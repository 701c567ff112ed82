/*
 * Plain data for one quest: naming, reward, condition and progress fields, plus a CityDefence
 * squad list that AddSquad appends to without checking for duplicates.
 */
using System.Collections.Generic;

public class Quest  {
	
    public int ID;
    public int QuestGroupID;
    public string _Name;
    public string _Description;
    public int ReputationBonus;
    public int ConditionID;
    public int RewardID;
    public List<SquadInfo> CityDefence = new List<SquadInfo>();
    public int LocalID;
    public int RewardGold;
    public int RewardCrystal;
    public int DynamicQuestID;
    public bool Avaliable;
    public int InProgress;
    public int questIndex;
    
    
    public Quest(){
        
    }
    
    public void AddSquad(SquadInfo info){
        CityDefence.Add(info);
    }
    
}
