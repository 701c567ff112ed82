// Stand-in for the Unity engine: objects, game objects and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects, game objects and components of a scene. Each object takes the next number as its
    /// instance ID and hash. Every game object joins a static list that Find and FindObjectsOfType
    /// search in creation order, and each component is held in the list of its game object.
    /// Activation, enabling and AddComponent hand over to Lifecycle for the engine callbacks,
    /// AddComponent and Instantiate let SceneFields fill empty serialized references, and Destroy
    /// queues scene objects with PlayerLoop.
    /// </summary>
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; } = string.Empty;

        public int GetInstanceID() => instanceId;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object Copy()
        {
            Object o = (Object)MemberwiseClone();
            o.instanceId = ++nextId;
            return o;
        }

        // As in Unity, a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Clone(original, parent, true, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        // Game objects and components go at the end of the frame (or after t seconds); assets at once.
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            if (obj is GameObject || obj is Component)
                PlayerLoop.QueueDestroy(obj, Time.time + t);
            else
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unlike Unity, which applies this only to root objects and warns otherwise, a child
            // object here marks its root to be kept.
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T)
                    found.Add(go as T);
                foreach (Component c in go.components)
                    if (c is T && !c.destroyed)
                        found.Add(c as T);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        internal bool active = true;
        readonly Transform tr;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        // Every object carries a RectTransform, so UI and world objects are alike.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new RectTransform();
            tr.Attach(this);
            this.components.Add(tr);
            all.Add(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentTransform)
                    if (!t.gameObject.active)
                        return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            bool was = activeInHierarchy;
            active = value;
            Lifecycle.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return tr;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null)
                    AddComponent(req.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            SceneFields.Fill(c);
            if (activeInHierarchy)
                Lifecycle.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.tr.children)
                Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // Unlike Unity, whose GetComponentInParent without arguments skips inactive objects,
            // this also returns components on inactive objects.
            for (Transform t = tr; t != null; t = t.parentTransform)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        // An active object by name, or by path from a root ("Canvas/Panel").
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in all)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || parts.Length > 1 && go.tr.parentTransform != null)
                    continue;
                Transform t = parts.Length > 1 ? go.tr.Find(string.Join("/", parts, 1, parts.Length - 1)) : go.tr;
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject owner;

        internal virtual void Attach(GameObject go) => owner = go;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner == null ? base.name : owner.name;
            set
            {
                if (owner == null)
                    base.name = value;
                else
                    owner.name = value;
            }
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                Lifecycle.EnabledChanged(this);
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves the name of a new ScriptableObject empty, but this stub names it after
            // its type.
            so.name = type.Name;
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }

    // Fills the null serialized engine-object fields of a game component, as a saved scene holds them:
    // a new child object with that component, or a blank art object. Game classes, arrays and lists stay as they are.
    static class SceneFields
    {
        internal static void Fill(Component c)
        {
            Type type = c.GetType();
            if (type.Assembly == typeof(Object).Assembly || c.gameObject == null)
                return;
            foreach (FieldInfo f in Cloner.SerializedFields(type))
            {
                Type ft = f.FieldType;
                if (f.GetValue(c) != null || ft.IsAbstract || ft.Assembly == type.Assembly || Cloner.IsGame(ft))
                    continue;
                object value = null;
                if (ft == typeof(Sprite) || ft == typeof(Material) || ft == typeof(AudioClip) || ft == typeof(Shader))
                {
                    Object art = (Object)Activator.CreateInstance(ft, true);
                    art.name = f.Name;
                    value = art;
                }
                else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour))
                {
                    GameObject child = new GameObject(f.Name);
                    child.transform.SetParent(c.transform, false);
                    value = ft == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(ft) ? child.transform : (object)child.AddComponent(ft);
                }
                if (value != null)
                    f.SetValue(c, value);
            }
        }
    }
}
