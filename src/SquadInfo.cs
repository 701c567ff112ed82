	/// <summary>
	/// Plain data for one squad: unit, level and count, linked to a city and quest.
	/// </summary>
	public class SquadInfo {
		
		public int ID;
		public int CityID;
        public int UnitID;
        public int Level;
        public int QuestID;
		public int Count;
        public int ConditionalSquadID;
        public int ConditionalSquadPercent;
		
		public SquadInfo(){
			
		}
    }
