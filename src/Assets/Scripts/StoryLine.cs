/*
 * Serializable story line of a city: its description and its possible results, each with a reward
 * and the story line it opens.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public class StoryLine
    {
        public int id;
        public int city_id;
        public string description;
        public StoryLineResult[] results;
    }

    [Serializable]
    public class StoryLineResult
    {
        public int id;
        public int opening_storyline_id;
        public int reward_id;
        public string name;
        public string description;
    }
}
