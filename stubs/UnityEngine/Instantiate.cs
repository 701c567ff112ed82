// Stand-in for the Unity engine: Object.Instantiate, a deep copy of a GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Clones an object: an asset or other object outside the scene is copied member by member,
    /// while a game object or a component clones the whole tree under its game object. CopyObject
    /// first builds the new objects and their components and records each original against its copy
    /// in a map keyed by reference. Only then does CopyFields copy field values, so that CopyValue
    /// can turn any reference to an original in the tree into a reference to its copy. Lists,
    /// arrays and [Serializable] classes are copied deeply to a limited depth, and other reference
    /// values are left out. The copy is then parented, posed, given its scene fields and activated,
    /// and the copy of the argument itself is returned.
    /// </summary>
    static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object Skip = new object();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Clone<T>(T original, Transform parent, bool setPose, Vector3 pos, Quaternion rot) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyObject(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, map);
            Transform t = root.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            if (setPose)
            {
                t.position = pos;
                t.rotation = rot;
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
                SceneFields.Fill(p.Value);
            Lifecycle.ActivityChanged(root, false);
            return (T)map[original];
        }

        static GameObject CopyObject(GameObject s, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(s.name);
            g.tag = s.tag;
            g.layer = s.layer;
            g.active = s.active;
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.CopyPose(s.transform);
            foreach (Component c in s.components)
            {
                if (c is Transform)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(g);
                if (c is Behaviour)
                    ((Behaviour)n).isEnabled = ((Behaviour)c).isEnabled;
                g.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in s.transform.children)
            {
                GameObject gc = CopyObject(child.gameObject, map, pairs);
                gc.transform.parentTransform = g.transform;
                g.transform.children.Add(gc.transform);
            }
            return g;
        }

        internal static bool IsGame(Type t) => t.Assembly.GetName().Name == "Assembly-CSharp";

        // Game classes copy what Unity serializes; engine and plugin classes copy all their state.
        static bool Copies(Type owner, FieldInfo f) => !f.IsInitOnly && (!IsGame(owner) || IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType));

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!Copies(t, f))
                        continue;
                    object v = CopyValue(f.GetValue(from), map, 0);
                    if (v != Skip)
                        f.SetValue(to, v);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null)
                return null;
            object mapped;
            if (map.TryGetValue(v, out mapped))
                return mapped;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsValueType)
                return v;
            if (depth > 10)
                return Skip;
            Delegate d = v as Delegate;
            if (d != null)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    object target;
                    if (part.Target != null && map.TryGetValue(part.Target, out target))
                        result = Delegate.Combine(result, Delegate.CreateDelegate(part.GetType(), target, part.Method));
                    else
                        result = Delegate.Combine(result, part);
                }
                return result;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CopyValue(arr.GetValue(i), map, depth + 1);
                    copy.SetValue(e == Skip ? null : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map, depth + 1);
                    copy.Add(c == Skip ? null : c);
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(Declared))
                    {
                        if (!Copies(bt, f))
                            continue;
                        object c = CopyValue(f.GetValue(v), map, depth + 1);
                        if (c != Skip)
                            f.SetValue(copy, c);
                    }
                return copy;
            }
            return Skip;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        // Serialized fields of a class, from its own class up to (not into) the engine's classes.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (IsSerialized(f))
                        list.Add(f);
            return list;
        }
    }
}
