// Stand-in for the War Spirit game server: HTTP on 127.0.0.1, the client's commands, its files.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
    public partial class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder = AppContext.BaseDirectory;
        readonly Dictionary<string, Func<User, NameValueCollection, JsonObject>> commands;
        readonly Dictionary<int, User> users = new Dictionary<int, User>();
        readonly object gate = new object();
        int nextUserId = 1;

        public string Url { get; }
        /// <summary>The lowest client version answered; an older one gets error 101.</summary>
        public int MinClientVersion = 4;
        /// <summary>The static data served: the game's own Static asset.</summary>
        public JsonObject Static;
        public int StaticVersion;

        public Server(int port)
        {
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            Static = JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(folder, "Static.json")))["data"]["data"].AsObject();
            StaticVersion = (int)Static["static_version"];
            commands = Commands();
            AddLeagueCommands(commands);
            AddRushCommands(commands);
            CapitalCommands(commands);
            ClanCommands(); ClanWarCommands(); ChatCommands();
            MapCommands(); QuestCommands(); StorylineCommands();
            ShopCommands(commands);
            ExpeditionCommands(commands);
            ArmyCommands(); ScienceCommands();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            byte[] body;
            string path = context.Request.Url.AbsolutePath;
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (gate)
                        body = Encoding.UTF8.GetBytes(Command(HttpUtility.ParseQueryString(text)).ToJsonString());
                }
                else
                    body = File(path);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(path + ": " + e);
                body = Encoding.UTF8.GetBytes(Error(500, e.Message).ToJsonString());
            }
            try
            {
                if (body == null)
                    context.Response.StatusCode = 404;
                else
                    context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the listener was closed while answering
            }
        }

        JsonObject Command(NameValueCollection form)
        {
            string cmd = form["cmd_id"] ?? string.Empty;
            Console.WriteLine("cmd " + cmd);
            if (!commands.TryGetValue(cmd, out var handler))
                return Error(100, "unknown command " + cmd);
            User user = null;
            if (form["auth_key"] != null)
            {
                users.TryGetValue(Int(form["user_id"]), out user);
                if (user == null || user.AuthKey != form["auth_key"])
                    return Error(201, "player not found");
            }
            var answer = handler(user, form);
            if (answer["status"] == null)
                answer["status"] = "ok";
            answer["timestamp"] = Now;
            return answer;
        }

        /// <summary>The files the client fetches: locale, static data, asset bundles.</summary>
        byte[] File(string path)
        {
            if (path.StartsWith("/bin/locale/"))
            {
                string file = Path.Combine(folder, "locale", Path.GetFileName(path));
                return System.IO.File.Exists(file) ? System.IO.File.ReadAllBytes(file) : null;
            }
            if (path == "/bin/static.zip")
            {
                var data = new JsonObject { ["static_version"] = StaticVersion.ToString() };
                foreach (var pair in Static)
                    if (pair.Key != "static_version")
                        data[pair.Key] = pair.Value.DeepClone();
                return Zip(new Dictionary<string, string> { ["static.json"] = data.ToJsonString() });
            }
            if (path.StartsWith("/bin/bundles/"))
            {
                string dir = Path.Combine(folder, "bundles", Path.GetFileName(path));
                if (!Directory.Exists(dir))
                    return null;
                var entries = new Dictionary<string, string>();
                foreach (string file in Directory.GetFiles(dir))
                    entries[Path.GetFileName(file)] = System.IO.File.ReadAllText(file);
                return Zip(entries);
            }
            return null;
        }

        static byte[] Zip(Dictionary<string, string> entries)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                foreach (var entry in entries)
                    using (var writer = new StreamWriter(zip.CreateEntry(entry.Key).Open()))
                        writer.Write(entry.Value);
            return stream.ToArray();
        }

        public static JsonObject Error(int id, string description)
        {
            return new JsonObject { ["status"] = "error", ["id"] = id.ToString(), ["description"] = description };
        }

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Clock;
        /// <summary>Seconds the server's clock runs ahead of the real one (a test may set it: time passes).</summary>
        public static long Clock;

        public static int Int(string value)
        {
            int.TryParse(value, out int result);
            return result;
        }

        public void Dispose()
        {
            Clock = 0;
            listener.Close();
        }
    }
}
