// Stand-in for the Unity engine: the frame loop, messages found by reflection, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Stand-in only: what the Unity player does each frame. The start and the tests drive it.
    public static class PlayerLoop
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Child }

        internal class InvokeEntry
        {
            internal MonoBehaviour target;
            internal string method;
            internal float at;
            internal float repeat;
        }

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static string pendingScene;

        public static bool QuitRequested { get; set; }

        const float FixedStep = 0.02f;
        static float fixedTime;

        public static void RunFrame()
        {
            Time.Advance();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.live && !mb.destroyed)
                {
                    mb.started = true;
                    if (Messages.Call(mb, "Start") is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
            // FixedUpdate on Unity's fixed step of game time (0.02 s), as many times as the frame's time holds.
            for (fixedTime += Time.deltaTime; fixedTime >= FixedStep; fixedTime -= FixedStep)
                Each("FixedUpdate");
            Each("Update");
            ResumeCoroutines(false);
            RunInvokes();
            Each("LateUpdate");
            ResumeCoroutines(true);
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
                if (d.Value <= Time.time && destroys.Remove(d))
                    DestroyNow(d.Key);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                DestroyAll(false);
                SceneManager.Build(scene);
            }
        }

        // Runs frames until done() or the timeout (real seconds); returns done().
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds)
                    return done();
                RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        // Destroys every object (DontDestroyOnLoad ones too) and clears what the last scene left, for a new scene.
        public static void Reset()
        {
            DestroyAll(true);
            GameObject.all.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            pendingScene = null;
            fixedTime = 0f;
            Time.timeScale = 1f;
            QuitRequested = false;
            Resources.Clear();
            PlayerPrefs.Clear();
            Application.openedUrls.Clear();
            Analytics.Analytics.Events.Clear();
            Purchasing.Store.Clear();
        }

        static void DestroyAll(bool kept)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null && (kept || !go.keepOnLoad))
                    DestroyNow(go);
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.live && !mb.destroyed)
                    Messages.Call(mb, message);
        }

        // Runs a coroutine to its next yield and notes what it waits for.
        internal static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.done)
                return;
            if (!more)
            {
                Finish(c);
                return;
            }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            // Any yielded value not handled below resumes on the next frame in this stub; Unity
            // gives values such as WaitForFixedUpdate and AsyncOperation waits of their own.
            c.wait = Wait.NextFrame;
            if (y is WaitForSeconds w)
            {
                c.wait = Wait.Seconds;
                c.resumeAt = Time.time + w.seconds;
            }
            else if (y is WaitForEndOfFrame)
                c.wait = Wait.EndOfFrame;
            else if (y is Coroutine || y is IEnumerator)
            {
                c.wait = Wait.Child;
                c.child = y as Coroutine;
                if (c.child == null)
                {
                    c.child = new Coroutine(c.owner, (IEnumerator)y);
                    coroutines.Add(c.child);
                    Step(c.child);
                }
            }
        }

        internal static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                bool due;
                if (endOfFrame)
                    due = c.wait == Wait.EndOfFrame;
                else if (c.wait == Wait.Child)
                    due = c.child.done;
                else
                    due = c.wait != Wait.EndOfFrame && c.yieldFrame < Time.frameCount && (c.wait == Wait.NextFrame || Time.time >= c.resumeAt);
                if (due)
                    Step(c);
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.at > Time.time || !invokes.Contains(e))
                    continue;
                if (e.repeat > 0f)
                    e.at += e.repeat;
                else
                    invokes.Remove(e);
                MethodInfo m = Messages.Find(e.target.GetType(), e.method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Messages.Invoke(e.target, m, null);
            }
        }

        internal static void QueueDestroy(Object obj, float at) => destroys.Add(new KeyValuePair<Object, float>(obj, at));

        internal static void DestroyNow(Object obj)
        {
            // A Transform passed here is left alone with no message, while Unity logs an error
            // when a script tries to destroy a Transform.
            if (obj.destroyed || obj is Transform)
                return;
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                Kill(c);
                return;
            }
            GameObject go = (GameObject)obj;
            foreach (Component mb in go.components.ToArray())
                Disable(mb as MonoBehaviour);
            foreach (Transform child in go.transform.children.ToArray())
                DestroyNow(child.gameObject);
            go.transform.parentTransform?.children.Remove(go.transform);
            GameObject.all.Remove(go);
            foreach (Component comp in go.components.ToArray())
                Kill(comp);
            go.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken)
                    Messages.Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.destroyed = true;
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.live || !mb.isEnabled || mb.destroyed || !mb.gameObject.activeInHierarchy)
                return;
            mb.live = true;
            Messages.Call(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb == null || !mb.live)
                return;
            mb.live = false;
            Messages.Call(mb, "OnDisable");
        }
    }

    // Awake, OnEnable and OnDisable as objects are added, activated, enabled and disabled.
    static class Lifecycle
    {
        // While a scene builder runs, Awake waits until the whole scene is there and wired, as on a scene load.
        internal static bool loadingScene;

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken || loadingScene)
                return;
            mb.awoken = true;
            Messages.Call(mb, "Awake");
            PlayerLoop.Enable(mb);
        }

        internal static void ActivityChanged(GameObject go, bool was)
        {
            if (was != go.activeInHierarchy)
                Propagate(go, !was);
        }

        static void Propagate(GameObject go, bool now)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                    continue;
                if (now && !mb.awoken)
                    Wake(mb);
                else if (now)
                    PlayerLoop.Enable(mb);
                else
                {
                    PlayerLoop.Disable(mb);
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject, now);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken)
                return;
            if (mb.isEnabled)
                PlayerLoop.Enable(mb);
            else
                PlayerLoop.Disable(mb);
        }
    }

    // Messages are found by name on the script's own classes (not the engine's), private ones included.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            MethodInfo found;
            if (cache.TryGetValue((type, name, parameters), out found))
                return found;
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                        found = m;
            return cache[(type, name, parameters)] = found;
        }

        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            return m == null ? null : Invoke(target, m, null);
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal;
        static float scale = 1f;

        /// <summary>
        /// Inside FixedUpdate, Unity's time and deltaTime give the fixed step's time and length,
        /// but here both keep the frame's values, because FixedUpdate runs from the frame loop
        /// without changing them.
        /// </summary>
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This is internal here, while Unity's Time.frameCount is public to scripts.
        /// </summary>
        internal static int frameCount { get; private set; }

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        // Real time since the last frame (at most a third of a second, as Unity's maximum), scaled.
        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = (float)Math.Min(now - lastReal, 0.3333333) * scale;
            lastReal = now;
            time += deltaTime;
            frameCount++;
        }
    }
}
