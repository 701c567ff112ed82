/*
 * Serializable quest data: a QuestGroup holds its Quest rows, a range for generated quests, a
 * reputation cap and a prerequisite group id. QuestPointLimit gives the quest point limit for a
 * user level.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class QuestGroup
    {
        public int id;
        public string name;
        public string description;
        public int condition_quest_group_id;
        public int reputation_max;
        public int gen_quests_min;
        public int gen_quests_max;
        public Quest[] quests;
    }

    [Serializable]
    public class Quest
    {
        public int id;
        public int quest_group_id;
        public string name;
        public string description;
        public int condition_id;
        public int reward_id;
        public int reputation_bonus;
    }

    [Serializable]
    public class QuestPointLimit
    {
        public int id;
        public int user_level;
        public int quest_points_limit;
    }
}
