// Stand-in for the Unity engine: Application, Input, Screen, Debug and SystemInfo (no device here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Belarusian = 3,
        English = 10,
        French = 14,
        Italian = 21,
        Russian = 30,
        Spanish = 34,
        Ukrainian = 38
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public class Application
    {
        // Stand-in only: the addresses OpenURL was asked to open.
        public static readonly List<string> openedUrls = new List<string>();

        public static bool isMobilePlatform => false;
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WarSpirit");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) => openedUrls.Add(url);
        public static void Quit() => PlayerLoop.QuitRequested = true;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            // Scene-view gizmo: nothing to draw without an editor.
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        P = 112,
        R = 114,
        S = 115,
        KeypadMinus = 269,
        KeypadPlus = 270
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }

    // No keyboard, mouse or touch screen: nothing is pressed but a tap the start or a test makes.
    public class Input
    {
        // Stand-in only: the start or a test points where a tap lands (screen pixels).
        public static Vector3 mousePosition { get; set; }
        static int tapFrame = -1;
        public static int touchCount => 0;

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetKey(KeyCode key) { return false; }
        static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

        // Stand-in only: the start or a test presses a key, which GetKeyDown sees during the next frame.
        public static void PressKey(KeyCode key) => pressed[key] = Time.frameCount + 1;

        public static bool GetKeyDown(KeyCode key) { return pressed.TryGetValue(key, out int frame) && frame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }

        // Stand-in only: a tap at a screen point (the main button goes down there during the next frame).
        public static void Tap(Vector3 position)
        {
            mousePosition = position;
            tapFrame = Time.frameCount + 1;
        }

        public static bool GetMouseButtonDown(int button) { return button == 0 && tapFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public sealed class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Rect safeArea => new Rect(0f, 0f, width, height);

        public static int sleepTimeout { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        // A stable id of this machine and user, as a device id is.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
