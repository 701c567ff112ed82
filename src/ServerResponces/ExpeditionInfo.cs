/*
 * Serializable data shapes for a user's expeditions: an Expedition holds its start, finish and
 * return timestamps plus arrays of its events and units.
 */
using UnityEngine;

namespace ServerResponces
{
    [System.Serializable]
    public class ExpeditionEvent
    {
        public int id;
        public int user_expedition_id;
        public int expedition_event_id;
        public int expedition_complexity_id;
    }

    [System.Serializable]
    public class ExpeditionUnit
    {
        public int id;
        public int user_expedition_id;
        public int unit_id;
        public int donate_unit_id;
        public int level;
        public int slot_id;
        public int expeditionValue;
    }

    [System.Serializable]
    public class Expedition
    {
        public int id;
        public int user_id;
        public int expedition_id;
        public int start_timestamp;
        public int finish_timestamp;
        public int return_timestamp;
        public int revenue_scenario_id;
        /// <summary>
        /// Each event and unit, like ExpeditionCommander, carries a user_expedition_id that ties it
        /// back to the expedition record it belongs to.
        /// </summary>
        public ExpeditionEvent[] events;
        public ExpeditionUnit[] units;
    }

    [System.Serializable]
    public class ExpeditionCommander
    {
        public int id;
        public int commander_id;
        public int user_expedition_id;
    }
}
