using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;

namespace Game.Tests
{
    // Another player of the server stand-in, registered and playing through the server's own commands (form posts, as
    // the client sends them), for the jobs that need a second player.
    public class OtherPlayer
    {
        /// <summary>
        /// One client is shared by every player and test, and the requests block on .Result.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        readonly string authKey;
        public readonly int Id;

        public OtherPlayer(GameServer.Server server)
        {
            url = server.Url;
            // authKey is still null here, so register and login go out without user_id or
            // auth_key.
            Id = (int)Send("register")["user_id"];
            authKey = (string)Send("login", "user_id", Id.ToString())["auth_key"];
        }

        /// <summary>A command with its fields (name, value, …); after the login it is sent as this player's.</summary>
        public JsonNode Send(string cmd, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { ["cmd_id"] = cmd };
            if (authKey != null)
            {
                form["user_id"] = Id.ToString();
                form["auth_key"] = authKey;
            }
            // Fields go in name/value pairs. An odd last name is dropped, and a repeated name
            // (even cmd_id or user_id) overwrites the earlier value.
            for (int i = 0; i + 1 < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            HttpResponseMessage answer = http.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
        }
    }

    // The server stand-in alone, in-process, for the tests of its rules played by players over its commands.
    public abstract class ServerRun : System.IDisposable
    {
        /// <summary>
        /// The server starts when the fixture is built and stops in Dispose.
        /// </summary>
        protected readonly GameServer.Server server = Host.Program.StartServer();

        public void Dispose()
        {
            server.Dispose();
        }

        protected static string Status(JsonNode answer) => (string)answer["status"];

        protected static int Value(JsonNode answer, string key) => (int)answer["user_model"][key];
    }
}
