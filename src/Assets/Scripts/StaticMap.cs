/*
 * Serializable map rows: an Island owns its City array and finds a city by id, islands and cities
 * name a prerequisite city by condition_city_id, and CityBuildingsPrice links a building_id to a
 * condition_id and a count.
 */
using System;

[Serializable]
public class Island
{
    public int id;
    public string name;
    public string description;
    public int condition_city_id;
    public City[] cities;

    /// <summary>
    /// Linear search by id; it returns null when there is no cities array or no match, and the
    /// first match if ids repeat.
    /// </summary>
    public City GetCity(int cityID)
    {
        if (cities == null) return null;
        for (int i = 0; i < cities.Length; i++)
        {
            if (cities[i].id == cityID)
                return cities[i];
        }
        return null;
    }
}

[Serializable]
public class City
{
    public int id;
    public int island_id;
    public string name;
    public string description;
    public int type;
    public int condition_city_id;
    public int occupation_condition_id;
    public int occupation_reward_id;
    public int def_finish_com_points;
    public int def_start_com_points;
}

// Static row of data.city_buildings, and also a building built in a user's city (OnlineBuffer.ParseBuildingsInCity).
[Serializable]
public class CityBuilding
{
    public int id;
    public string name;
    public string description;
    public int condition_city_type_id_from;
    public int condition_city_type_id_to;
    public int reward_id;

    public int DynamicID;
    public int CityDynamicID;
    public int BuildingType;
}

namespace StaticClasses
{
    [Serializable]
    public class CityBuildingsPrice
    {
        public int id;
        public int building_id;
        public int condition_id;
        public int count;
    }
}
