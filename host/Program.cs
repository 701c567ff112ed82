// The start: sets the server address and the data folder, registers the scenes, loads the main scene and runs the frames.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = 0f;
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--seconds")
                    seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);

            GameServer.Server server = null;
            if (string.IsNullOrEmpty(ServerController.ServerAddress))
                server = StartServer();
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "data"));
            Console.WriteLine("server " + ServerController.ServerAddress + ", data " + Application.persistentDataPath);

            // The milestones of the startup, beside what the game logs itself.
            ServerController.OnStaticParsed += () => Console.WriteLine("[start] static data parsed");
            ServerController.OnLanguageChange += () => Console.WriteLine("[start] language: " + ServerController.LocalizationKey);
            ServerController.OnLoginFinished += () => Console.WriteLine("[start] logged in as user " + ServerController.UserID);
            MapController.OnMapLoaded += () => Console.WriteLine("[start] world map loaded: island " + MapController.Instance.IslandID + ", " + MapController.Instance.MapRootObject.GetComponentsInChildren<Building>().Length + " cities");

            LoadMain();
            Stopwatch watch = Stopwatch.StartNew();
            bool shown = false;
            while (!PlayerLoop.QuitRequested && (seconds <= 0f || watch.Elapsed.TotalSeconds < seconds))
            {
                PlayerLoop.RunFrame();
                if (!shown && Player._Name.Length > 0 && !Interface.Instance.LoadingPanel.activeSelf)
                {
                    MainPanel hud = MainPanel.Instance;
                    Console.WriteLine("[start] HUD: name " + Player._Name + ", level " + hud.LevelLabel.text + ", gold " + hud.GoldLabel.text + ", crystals " + hud.CrystalLabel.text + ", provision " + hud.ProvisionLabel.text);
                    shown = true;
                }
                Thread.Sleep(15);
            }
            server?.Dispose();
            return 0;
        }

        /// <summary>
        /// The same start in-process (for tests): the server stand-in on a free port (setup may change it before the
        /// game connects), the given persistent data folder, the scenes registered and the main scene built.
        /// </summary>
        public static GameServer.Server Start(string dataPath, Action<GameServer.Server> setup = null)
        {
            DropDestroyedHandlers();
            GameServer.Server server = StartServer();
            setup?.Invoke(server);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            LoadMain();
            return server;
        }

        // A fresh process has no handlers in the game's static events: those of the objects of a last in-process run
        // (destroyed now) are dropped; static methods and live objects stay.
        public static void DropDestroyedHandlers()
        {
            foreach (Type type in typeof(ServerController).Assembly.GetTypes())
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (type.ContainsGenericParameters || f.IsLiteral || f.IsInitOnly || !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    Delegate handlers = (Delegate)f.GetValue(null);
                    if (handlers == null)
                        continue;
                    Delegate kept = null;
                    foreach (Delegate handler in handlers.GetInvocationList())
                        if (!(handler.Target is UnityEngine.Object owner) || owner != null)
                            kept = Delegate.Combine(kept, handler);
                    f.SetValue(null, kept);
                }
        }

        static int port;

        /// <summary>
        /// The server stand-in on a free 127.0.0.1 port; the server address setting points at it. A later start in the
        /// same process uses the same port, as the address stays what the game read (and keeps) at its first start.
        /// </summary>
        public static GameServer.Server StartServer()
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            GameServer.Server server = new GameServer.Server(port);
            server.Start();
            Environment.SetEnvironmentVariable("WARSPIRIT_SERVER_URL", server.Url);
            return server;
        }

        /// <summary>Registers the scenes under the names MainController loads, and builds the main scene (one frame).</summary>
        public static void LoadMain()
        {
            SceneManager.SetSceneBuilder(MainController.MAIN_SCENE, MainScene.Build);
            SceneManager.SetSceneBuilder(MainController.BATTLE_SCENE, BattleScene.Build);
            SceneManager.LoadScene(MainController.MAIN_SCENE);
            PlayerLoop.RunFrame();
        }
    }
}
