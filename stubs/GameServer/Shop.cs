// Stand-in for the War Spirit game server: the shop (store purchases, the stock offer, the chain and bonus chests),
// the daily bonus and support tickets.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class User
    {
        /// <summary>The stock offer running (id, stock_id, start_timestamp), null when none.</summary>
        public JsonObject Stock;
        /// <summary>The chain offer's chests reached so far (id, inapp_chain_id, is_purchased); the last one is open.</summary>
        public List<JsonObject> Chain = new List<JsonObject>();
        /// <summary>The support tickets sent (message, email, log_buffer, timestamp).</summary>
        public List<JsonObject> SupportTickets = new List<JsonObject>();

        /// <summary>A new player's offers: the first stock offer from now on, the chain's first chest.</summary>
        void NewShopState(JsonObject data)
        {
            if (data["inapp_stock"].AsArray().Count > 0)
                Stock = new JsonObject { ["id"] = NextId(), ["stock_id"] = (int)data["inapp_stock"][0]["id"], ["start_timestamp"] = Server.Now };
            if (data["inapp_chain"].AsArray().Count > 0)
                Chain.Add(new JsonObject { ["id"] = NextId(), ["inapp_chain_id"] = (int)data["inapp_chain"][0]["id"], ["is_purchased"] = 0 });
        }
    }

    public partial class Server
    {
        /// <summary>A player's state (for tests), null for an unknown id.</summary>
        public User Player(int id)
        {
            lock (gate)
                return users.TryGetValue(id, out var user) ? user : null;
        }

        void ShopCommands(Dictionary<string, Func<User, NameValueCollection, JsonObject>> commands)
        {
            commands["inapp_android"] = (u, f) => BuyPack(u, f, false);
            commands["inapp_stock_android"] = (u, f) => BuyPack(u, f, true);
            commands["inapp_chain_donate"] = BuyChainDonate;
            commands["inapp_chest_android"] = BuyChest;
            commands["user_bonus_obtain"] = ObtainBonus;
            commands["user_support"] = Support;
        }

        /// <summary>The login's shop state: the stock offer while it runs, the chain while a chest is open, the chests (a bought one open again after its cooldown).</summary>
        void ShopState(User user, JsonObject state)
        {
            if (user.Stock != null && StockEnd(user.Stock) > Now)
                state["stock"] = new JsonArray(user.Stock.DeepClone());
            if (user.Chain.Count > 0 && (int)user.Chain.Last()["is_purchased"] == 0)
                state["inapp_chain"] = User.List(user.Chain);
            foreach (var chest in user.Chests)
                if ((int)chest["is_purchased"] == 1 && Long(chest["timestamp"]) + (int)StaticRow("inapp_chest", (int)chest["chest_id"])["cooldown"] <= Now)
                    chest["is_purchased"] = 0;
            state["inapp_chests"] = User.List(user.Chests);
        }

        long StockEnd(JsonObject stock) => Long(stock["start_timestamp"]) + (int)StaticRow("inapp_stock", (int)stock["stock_id"])["time_length"];

        /// <summary>A number kept as int or long (timestamps).</summary>
        static long Long(JsonNode value) => long.Parse(value.ToJsonString());

        /// <summary>The product a store purchase paid: the productId of its signed purchase data (Base64 JSON).</summary>
        static string PaidProduct(NameValueCollection form)
        {
            try
            {
                return (string)JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(form["signed_data"] ?? string.Empty)))["productId"];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A paid pack (inapp_package by its package_id) or the running stock offer (by its name): its content given.</summary>
        JsonObject BuyPack(User user, NameValueCollection form, bool stock)
        {
            string product = PaidProduct(form);
            var answer = new JsonObject { ["product_id"] = product };
            if (stock)
            {
                if (user.Stock == null || (int)user.Stock["id"] != Int(form["user_stock_id"]) || StockEnd(user.Stock) <= Now)
                    return Error(401, "no such stock offer");
                var offer = StaticRow("inapp_stock", (int)user.Stock["stock_id"]);
                if ((string)offer["name"] != product)
                    return Error(402, "the purchase is not this offer");
                Pay(user, offer);
                GiveUnits(user, (int)offer["unit_count"]);
                user.Stock = null;
                answer["units_list"] = User.List(user.Units);
            }
            else
            {
                var pack = Static["inapp_package"].AsArray().FirstOrDefault(p => (string)p["package_id"] == product);
                if (pack == null)
                    return Error(402, "unknown product");
                Pay(user, pack);
            }
            answer["user_model"] = user.Model();
            return answer;
        }

        /// <summary>The open chest of the chain bought with crystals: its price taken, its content given, the next chest opened (none after the last).</summary>
        JsonObject BuyChainDonate(User user, NameValueCollection form)
        {
            var open = user.Chain.LastOrDefault();
            if (open == null || (int)open["id"] != Int(form["inapp_chain_id"]) || (int)open["is_purchased"] == 1)
                return Error(403, "no such chain chest open");
            var chest = StaticRow("inapp_chain", (int)open["inapp_chain_id"]);
            int price = (int)chest["price_donate_currency"];
            if (user.DonateCurrency < price)
                return Error(404, "not enough crystals");
            user.DonateCurrency -= price;
            Pay(user, chest);
            open["is_purchased"] = 1;
            var next = StaticRow("inapp_chain", (int)chest["id"] + 1);
            if (next != null)
                user.Chain.Add(new JsonObject { ["id"] = user.NextId(), ["inapp_chain_id"] = (int)next["id"], ["is_purchased"] = 0 });
            var answer = new JsonObject { ["user_model"] = user.Model() };
            if (next != null)
                answer["inapp_chain"] = User.List(user.Chain);
            return answer;
        }

        /// <summary>The paid bonus chest (the second): its content given, bought until its cooldown is over.</summary>
        JsonObject BuyChest(User user, NameValueCollection form)
        {
            var owned = user.Chests.FirstOrDefault(c => (int)c["id"] == Int(form["user_chest_id"]));
            if (owned == null || (int)owned["is_purchased"] == 1)
                return Error(405, "chest not available");
            var chest = StaticRow("inapp_chest", (int)owned["chest_id"]);
            if ((string)chest["package_id"] != PaidProduct(form))
                return Error(402, "the purchase is not this chest");
            Pay(user, chest);
            GiveUnits(user, (int)chest["unit_count"]);
            owned["is_purchased"] = 1;
            owned["timestamp"] = Now;
            return new JsonObject { ["user_model"] = user.Model(), ["inapp_chests"] = User.List(user.Chests), ["units_list"] = User.List(user.Units) };
        }

        /// <summary>The daily bonus due (the last one, its cooldown over): its reward given, the next bonus of the list running from now.</summary>
        JsonObject ObtainBonus(User user, NameValueCollection form)
        {
            var bonus = user.DailyBonus.LastOrDefault();
            if (bonus == null || (int)bonus["id"] != Int(form["user_bonus_id"]))
                return Error(406, "no such bonus");
            var daily = StaticRow("daily_bonus", (int)bonus["daily_bonus_id"]);
            if (Long(bonus["timestamp"]) + (int)daily["cooldown"] > Now)
                return Error(407, "bonus not due yet");
            user.Reward(StaticRow("rewards", (int)daily["reward_id"]));
            var list = Static["daily_bonus"].AsArray();
            var next = list[(list.IndexOf(daily) + 1) % list.Count];
            user.DailyBonus.Add(new JsonObject { ["id"] = user.NextId(), ["daily_bonus_id"] = (int)next["id"], ["timestamp"] = Now });
            return new JsonObject { ["user_model"] = user.Model(), ["daily_bonus"] = User.List(user.DailyBonus) };
        }

        /// <summary>A support ticket kept with the message, the e-mail and the game's log.</summary>
        JsonObject Support(User user, NameValueCollection form)
        {
            var ticket = new JsonObject { ["id"] = user.NextId(), ["message"] = form["message"], ["email"] = form["email"], ["log_buffer"] = form["log_buffer"], ["timestamp"] = Now };
            user.SupportTickets.Add(ticket);
            return new JsonObject { ["ticket_id"] = (int)ticket["id"] };
        }

        /// <summary>A pack's content: crystals, orders, and gold and provision with the hours of the player's income it adds.</summary>
        void Pay(User user, JsonNode pack)
        {
            user.DonateCurrency += (int?)pack["donate_currency"] ?? 0;
            user.MagicDust += (int?)pack["magic_dust"] ?? 0;
            user.Gold += ((int?)pack["gold"] ?? 0) + Income(user, 1) * ((int?)pack["gold_tax_hour"] ?? 0);
            user.Gems += ((int?)pack["gems"] ?? 0) + Income(user, 2) * ((int?)pack["gems_tax_hour"] ?? 0);
        }

        /// <summary>Squads of the player's strongest unit (the highest unit id it holds).</summary>
        static void GiveUnits(User user, int count)
        {
            if (user.Units.Count == 0)
                return;
            int unitId = user.Units.Max(u => (int)u["unit_id"]);
            for (int i = 0; i < count; i++)
                user.Units.Add(new JsonObject { ["id"] = user.NextId(), ["unit_id"] = unitId, ["is_built"] = 1, ["building_timestamp"] = 0 });
        }
    }
}
