// Stand-in for the Unity engine: scenes, sign-in, analytics, navigation and billing (no store, no services here).
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = string.Empty;

        // Stand-in only: the start registers how each scene is built.
        public static void SetSceneBuilder(string name, Action build) => builders[name] = build;

        // At the end of the current frame: destroy the scene's objects (not DontDestroyOnLoad ones), then build the new one;
        // Awake and OnEnable of the new objects run once the builder has returned.
        public static void LoadScene(string name) => PlayerLoop.pendingScene = name;

        public static Scene GetActiveScene() => new Scene { name = active };

        internal static void Build(string name)
        {
            active = name;
            Action build;
            if (!builders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' has no builder.");
                return;
            }
            Lifecycle.loadingScene = true;
            try
            {
                build();
            }
            finally
            {
                Lifecycle.loadingScene = false;
            }
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        Lifecycle.Wake(c);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    // No game service here: the local user is never signed in.
    public sealed class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string id => string.Empty;
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback(false);
        }

        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser => user;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        // Stand-in only: the events recorded (nothing is sent).
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.AI
{
    // No navigation mesh: the agent keeps its destination.
    public sealed class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get; set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }
    }
}

namespace UnityEngine.Purchasing
{
    // Stand-in for the app store's billing: there is no store here, so every purchase fails as unpaid
    // unless a test approves the next one with PayNext. Only a test's own call may use SetPrice or PayNext.
    public static class Store
    {
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        static readonly Dictionary<string, int> approved = new Dictionary<string, int>();

        public static string GetPrice(string productId)
        {
            string price;
            return prices.TryGetValue(productId, out price) ? price : null;
        }

        public static void SetPrice(string productId, string price) => prices[productId] = price;

        public static void Purchase(string productId, Action<string> onPaid, Action<string, string> onFailed)
        {
            int n;
            if (approved.TryGetValue(productId, out n) && n > 0)
            {
                approved[productId] = n - 1;
                onPaid(Receipt(productId));
            }
            else
                onFailed(productId, "unpaid");
        }

        // A paid purchase's receipt in Unity IAP's Google Play form: the signed purchase data in its payload.
        static string Receipt(string productId)
        {
            string token = Guid.NewGuid().ToString("N");
            string purchase = JsonSerializer.Serialize(new Dictionary<string, object> { ["orderId"] = "GPA." + token, ["productId"] = productId, ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["purchaseState"] = 0, ["purchaseToken"] = token });
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { ["json"] = purchase, ["signature"] = string.Empty });
            return JsonSerializer.Serialize(new Dictionary<string, string> { ["Store"] = "GooglePlay", ["TransactionID"] = token, ["Payload"] = payload });
        }

        public static void PayNext(string productId)
        {
            int n;
            approved.TryGetValue(productId, out n);
            approved[productId] = n + 1;
        }

        internal static void Clear()
        {
            prices.Clear();
            approved.Clear();
        }
    }
}
