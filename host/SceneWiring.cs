// What a saved scene holds beyond the engine objects the stand-in fills: the references between the game's components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class SceneWiring
    {
        /// <summary>
        /// DeclaredOnly makes each class in Fill's base-type walk yield only its own fields, so no
        /// inherited field is visited twice.
        /// </summary>
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Bounds nesting of plain classes, structs, collection elements and new children, so a
        /// type that holds its own type stops instead of recursing forever.
        /// </summary>
        const int MaxDepth = 4;
        /// <summary>
        /// Only types from the assembly holding ServerController are wired; engine and library
        /// types are left as they are.
        /// </summary>
        static readonly Assembly Game = typeof(ServerController).Assembly;

        /// <summary>
        /// Wires every game component under root, as Unity deserializes a scene: a field typed as a game component
        /// points at that component on the object or its parents, else at the one placed in the scene, else at a new
        /// child holding one; plain [Serializable] classes and structs, strings, arrays and lists are never null; arrays
        /// and lists named in sizes ("Class.field", by the holding or the declaring class) get that many blank elements; holds names the components that a
        /// GameObject field's object ("Class.field") or a game class's own object ("Class") holds (none: a reference set at
        /// run time, left empty); a GameObject field named as a prefab is kept under an inactive holder.
        /// </summary>
        public static void Wire(GameObject root, IDictionary<string, int> sizes, IDictionary<string, Type[]> holds)
        {
            // The holder must exist first so that placed excludes everything under it: a prefab's
            // component is never picked as the one placed in the scene.
            GameObject holder = PrefabHolder(root);
            List<Component> all = GameComponents(root);
            List<Component> placed = all.FindAll(c => !Under(c.transform, holder.transform));
            Wiring w = new Wiring { placed = placed, queue = new Queue<Component>(), sizes = sizes, holds = holds, holder = holder };
            // Components added while filling are queued too, so the loop below runs until no new
            // component appears.
            foreach (Component c in all)
                w.Added(c);
            Queue<Component> queue = w.queue;
            while (queue.Count > 0)
            {
                Component c = queue.Dequeue();
                w.Fill(c, c, c.GetType(), 0);
            }
        }

        /// <summary>The inactive object under root that holds the scene's prefabs (so that they never run).</summary>
        public static GameObject PrefabHolder(GameObject root)
        {
            // Reused when present, so wiring twice never makes a second holder; Find looks only at
            // direct children.
            Transform found = root.transform.Find("Prefabs");
            if (found != null)
                return found.gameObject;
            GameObject holder = new GameObject("Prefabs");
            holder.transform.SetParent(root.transform, false);
            // Children of an inactive object are inactive in the hierarchy, so their Awake and
            // Update never run.
            holder.SetActive(false);
            return holder;
        }

        static List<Component> GameComponents(GameObject root)
        {
            List<Component> list = new List<Component>();
            // true includes inactive objects, so the prefabs under the holder are wired as well.
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.GetType().Assembly == Game)
                    list.Add(mb);
            return list;
        }

        static bool Under(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
                if (t == ancestor)
                    return true;
            return false;
        }

        static bool Serialized(FieldInfo f)
        {
            // Follows Unity's rules: static, readonly, const and [NonSerialized] fields are
            // skipped; non-public ones need [SerializeField].
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        class Wiring
        {
            internal List<Component> placed;
            internal Queue<Component> queue;
            internal IDictionary<string, int> sizes;
            internal IDictionary<string, Type[]> holds;
            internal GameObject holder;

            internal void Fill(Component owner, object target, Type type, int depth)
            {
                // Stops at the first base class outside the game assembly, so MonoBehaviour's own
                // fields are never touched.
                for (Type t = type; t != null && t.Assembly == Game; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!Serialized(f))
                            continue;
                        object value = f.GetValue(target);
                        // A field is named by the class that holds it ("ClanTopList.CardPrefab"), else by the one that declares it.
                        string key = target.GetType().Name + "." + f.Name;
                        if (!holds.ContainsKey(key) && !sizes.ContainsKey(key))
                            key = t.Name + "." + f.Name;
                        if (f.FieldType == typeof(GameObject))
                        {
                            Type[] kept;
                            // A null field listed with an empty holds array stays null.
                            if (value == null && holds.TryGetValue(key, out kept) && kept.Length == 0)
                                continue;
                            f.SetValue(target, Holding(owner, (GameObject)value, f.Name, key));
                            continue;
                        }
                        if (f.FieldType.IsValueType && f.FieldType.Assembly == Game && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth)
                        {
                            // value is a boxed copy of the struct; without the SetValue below the
                            // filled copy would be lost.
                            Fill(owner, value, f.FieldType, depth + 1);
                            f.SetValue(target, value);
                            continue;
                        }
                        Type[] none;
                        // A collection named in sizes is filled even when its initializer left it empty: a saved scene replaces it.
                        bool empty = value is ICollection collection && collection.Count == 0 && sizes.ContainsKey(key);
                        if (value != null && !empty || holds.TryGetValue(key, out none) && none.Length == 0)
                            continue;
                        int size;
                        // Unnamed collections get size 0, an empty array or list.
                        sizes.TryGetValue(key, out size);
                        value = Make(owner, f.FieldType, f.Name, size, depth);
                        // Make returns null for types it cannot build; the field then keeps its
                        // current value.
                        if (value != null)
                            f.SetValue(target, value);
                    }
            }

            // A GameObject field: the components the table names for it; one named as a prefab goes under the holder.
            GameObject Holding(Component owner, GameObject go, string name, string key)
            {
                if (go == null)
                {
                    go = new GameObject(name);
                    go.transform.SetParent(owner.transform, false);
                }
                Type[] types;
                if (key != null && holds.TryGetValue(key, out types))
                    Add(go, types);
                // Matches "prefab" in any case and also moves an object that was already assigned.
                if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                    go.transform.SetParent(holder.transform, false);
                return go;
            }

            // Adds the components missing on the object (and what the table names for each game class), to be wired.
            internal void Add(GameObject go, Type[] types)
            {
                foreach (Type t in types)
                    if (go.GetComponent(t) == null)
                        Added(go.AddComponent(t));
            }

            internal void Added(Component c)
            {
                Type[] types;
                if (c.GetType().Assembly != Game)
                    return;
                queue.Enqueue(c);
                if (holds.TryGetValue(c.GetType().Name, out types))
                    Add(c.gameObject, types);
            }

            object Make(Component owner, Type t, string name, int size, int depth)
            {
                if (t == typeof(string))
                    return string.Empty;
                if (t.IsArray && t.GetArrayRank() == 1)
                {
                    Array array = Array.CreateInstance(t.GetElementType(), size);
                    for (int i = 0; i < size; i++)
                        array.SetValue(Make(owner, t.GetElementType(), name + i, 0, depth + 1), i);
                    return array;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < size; i++)
                        list.Add(Make(owner, t.GetGenericArguments()[0], name + i, 0, depth + 1));
                    return list;
                }
                if (t.IsValueType && t.Assembly == Game && t.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth)
                {
                    object boxed = Activator.CreateInstance(t);
                    Fill(owner, boxed, t, depth + 1);
                    return boxed;
                }
                // Other value types keep their default; abstract, interface, non-List generic,
                // delegate and ScriptableObject types are left null.
                if (t.IsValueType || t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t))
                    return null;
                if (t == typeof(GameObject))
                    return Holding(owner, null, name, null);
                if (typeof(Component).IsAssignableFrom(t))
                {
                    if (t.Assembly == Game)
                        return Resolve(owner, t, name, depth);
                    // These base types are too general to add to an object.
                    if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                        return null;
                    GameObject child = new GameObject(name);
                    child.transform.SetParent(owner.transform, false);
                    // Every GameObject already has a Transform, so the child's own one is returned
                    // instead of adding another.
                    return typeof(Transform).IsAssignableFrom(t) ? child.transform : (object)child.AddComponent(t);
                }
                if (typeof(Object).IsAssignableFrom(t))
                {
                    // true allows a non-public parameterless constructor.
                    Object art = (Object)Activator.CreateInstance(t, true);
                    art.name = name;
                    return art;
                }
                if (!t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null || depth >= MaxDepth)
                    return null;
                object plain = Activator.CreateInstance(t);
                Fill(owner, plain, t, depth + 1);
                return plain;
            }

            // The component on the owner's object or its parents, else the only one placed in the scene, else a new child.
            Component Resolve(Component owner, Type t, string name, int depth)
            {
                for (Transform tr = owner.transform; tr != null; tr = tr.parent)
                    foreach (Component c in tr.gameObject.GetComponents<Component>())
                        if (c != owner && t.IsInstanceOfType(c))
                            return c;
                Component single = null;
                int count = 0;
                foreach (Component c in placed)
                    if (t.IsInstanceOfType(c))
                    {
                        single = c;
                        count++;
                    }
                // None or several placed: the match is ambiguous, so a new child is made below.
                if (count == 1)
                    return single;
                if (depth >= MaxDepth)
                    return null;
                GameObject child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                Component added = child.AddComponent(t);
                // Queued so the new component's own fields are wired too.
                Added(added);
                return added;
            }
        }
    }
}
