// Stand-in for the War Spirit game server: the sciences (the alchemist's common science, the war office's unit science)
// and the magic (spells learned for magic dust, selected for battle); each answer computed from the player's state and
// the static data.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        public List<JsonObject> ScienceCommon = new List<JsonObject>();
        public List<JsonObject> ScienceUnit = new List<JsonObject>();
        public List<JsonObject> Magic = new List<JsonObject>();
    }

    public partial class Server
    {
        /// <summary>The common science's bonus that shortens the hires (HireCard reads it from branch 3).</summary>
        const int HireTimeBonus = 19;

        void ScienceCommands()
        {
            commands["science_common_upgrade"] = (u, f) => Learn(u, u.ScienceCommon, "science_common", f);
            commands["science_unit_upgrade"] = (u, f) => Learn(u, u.ScienceUnit, "science_unit", f);
            commands["magic_upgrade"] = MagicUpgrade;
            commands["magic_select"] = (u, f) => MagicSelect(u, f, 1);
            commands["magic_deselect"] = (u, f) => MagicSelect(u, f, 0);
        }

        /// <summary>The sum of a common science bonus over the upgrades the player has learned.</summary>
        float CommonBonus(User user, int bonusId)
        {
            return Static["science_common"].AsArray().SelectMany(s => s["upgrades"].AsArray())
                .Where(up => user.ScienceCommon.Any(s => (int)s["science_common_upgrade_id"] == (int)up["id"]))
                .SelectMany(up => up["bonus"].AsArray()).Where(b => (int)b["bonus_id"] == bonusId).Sum(b => (float)b["value"]);
        }

        /// <summary>
        /// A science's upgrade (science_common or science_unit, as the request names it) learned once: its unlock condition
        /// met (the building's level, the science before it), its price paid.
        /// </summary>
        JsonObject Learn(User user, List<JsonObject> learned, string science, NameValueCollection form)
        {
            string key = science + "_upgrade_id";
            var upgrade = Static[science].AsArray().SelectMany(s => s["upgrades"].AsArray()).FirstOrDefault(up => (int)up["id"] == Int(form[key]));
            if (upgrade == null || learned.Any(s => (int)s[key] == (int)upgrade["id"]))
                return Error(601, "no such upgrade to learn");
            if (!user.Meets(StaticRow("conditions", (int)upgrade["unlock_condition_id"])))
                return Error(405, "conditions not met");
            if (!user.Pay(new[] { StaticRow("conditions", (int)upgrade["upgrade_condition_id"]) }))
                return Error(407, "not enough resources");
            learned.Add(new JsonObject { ["id"] = user.NextId(), ["user_id"] = user.Id, [key] = (int)upgrade["id"] });
            return new JsonObject { ["user_model"] = user.Model(), [science] = User.List(learned) };
        }

        /// <summary>A spell learned, or raised a level, for the magic dust of its next level's condition.</summary>
        JsonObject MagicUpgrade(User user, NameValueCollection form)
        {
            int magicId = Int(form["magic_id"]);
            var spell = StaticRow("magic", magicId);
            var owned = user.Magic.FirstOrDefault(m => (int)m["magic_id"] == magicId);
            int level = owned == null ? 0 : (int)owned["level"];
            var next = spell?["upgrades"].AsArray().FirstOrDefault(up => (int)up["level_id"] == level + 1);
            if (next == null)
                return Error(404, "no such spell level");
            if (!user.Pay(new[] { StaticRow("conditions", (int)next["upgrade_condition_id"]) }))
                return Error(407, "not enough resources");
            if (owned == null)
                user.Magic.Add(owned = new JsonObject { ["id"] = user.NextId(), ["magic_id"] = magicId, ["is_selected"] = 0 });
            owned["level"] = level + 1;
            return new JsonObject { ["user_model"] = user.Model(), ["magic"] = User.List(user.Magic) };
        }

        /// <summary>A learned spell selected for battle, or deselected.</summary>
        JsonObject MagicSelect(User user, NameValueCollection form, int selected)
        {
            var owned = user.Magic.FirstOrDefault(m => (int)m["id"] == Int(form["user_magic_id"]));
            if (owned == null)
                return Error(602, "no such spell");
            owned["is_selected"] = selected;
            return new JsonObject { ["user_model"] = user.Model(), ["magic"] = User.List(user.Magic) };
        }
    }
}
