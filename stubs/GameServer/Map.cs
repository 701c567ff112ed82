// Stand-in for the War Spirit game server: the player's island on the world map.
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void MapCommands()
        {
            commands["island_change"] = IslandChange;
        }

        /// <summary>The player moves to an island whose condition city (the last city of the island before) it has captured.</summary>
        JsonObject IslandChange(User user, NameValueCollection form)
        {
            var island = StaticRow("islands", Int(form["island_id"]));
            if (island == null)
                return Error(305, "island not found");
            int condition = (int)island["condition_city_id"];
            if (condition > 0 && !user.Cities.Any(c => (int)c["city_id"] == condition && (int)c["is_under_attack"] == 0))
                return Error(306, "island not finished yet");
            user.IslandId = (int)island["id"];
            return new JsonObject { ["user_model"] = user.Model() };
        }
    }
}
