using System;
using System.IO;
using System.Reflection;
using StaticClasses;
using UnityEngine;

namespace Game.Tests.Rules
{
    // The part of the main scene a rule needs: the game's controllers on fresh objects, PlayerPrefs in a temp folder,
    // the server address pointed at a closed port (nothing is sent), static data parsed by StaticData as at login.
    public sealed class RuleScene : IDisposable
    {
        /// <summary>
        /// Each scene gets its own folder, so no test reads another's PlayerPrefs.
        /// </summary>
        readonly string prefs = Path.Combine(Path.GetTempPath(), "warspirit-rules-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous values are kept so Dispose can put them back.
        /// </summary>
        readonly string oldPrefs = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        readonly string oldServer = Environment.GetEnvironmentVariable("WARSPIRIT_SERVER_URL");

        public RuleScene()
        {
            Directory.CreateDirectory(prefs);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", prefs);
            // A loopback address on the closed port 9. Commands still get flagged as sent, but
            // nothing reaches a server.
            Environment.SetEnvironmentVariable("WARSPIRIT_SERVER_URL", "http://127.0.0.1:9");
            PlayerLoop.Reset();
            GameObject server = new GameObject("Server");
            server.AddComponent<ServerLoaderController>();
            server.AddComponent<StaticData>();
            server.AddComponent<ServerController>();
            Add<OnlineBuffer>();
            Add<BalanceController>();
            Add<Player>();
            Add<TextController>();
            Add<CapitalController>();
            Storage storage = Add<Storage>();
            storage.UnitIconsSmall = new Sprite[30];
        }

        public static T Add<T>() where T : Component
        {
            // Each component goes on its own new GameObject, named after its type.
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        // Single quotes stand for double quotes, to keep the JSON of the tests readable.
        public static string J(string text)
        {
            // Every single quote becomes a double quote, so the test JSON cannot hold an
            // apostrophe.
            return text.Replace('\'', '"');
        }

        // Static data holding only the given tables (JSON members), parsed as at login from the built-in asset.
        public static void LoadStatic(string tables)
        {
            Data data = JsonUtility.FromJson<Data>(J("{" + tables + "}"));
            foreach (FieldInfo field in typeof(Data).GetFields())
            {
                // Tables not given become empty arrays, so the parser sees zero rows, not null.
                if (field.FieldType.IsArray && field.GetValue(data) == null)
                    field.SetValue(data, Array.CreateInstance(field.FieldType.GetElementType(), 0));
            }
            GameObject server = ServerController.Instance.gameObject;
            StaticData parser = server.GetComponent<StaticData>();
            parser.staticFile = ScriptableObject.CreateInstance<StaticObject>();
            parser.staticFile.data = data;
            ServerLoaderController loader = server.GetComponent<ServerLoaderController>();
            loader.GetStaticVersion();
            parser.ParseStatic(loader);
        }

        public void Dispose()
        {
            // Resets before the variables are restored, so the next scene starts from a clean
            // loop.
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", oldPrefs);
            Environment.SetEnvironmentVariable("WARSPIRIT_SERVER_URL", oldServer);
            // Recursive, so any PlayerPrefs files written go with the folder.
            Directory.Delete(prefs, true);
        }
    }
}
