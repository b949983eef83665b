// Stand-in for Unity's Object (identity, Instantiate, Destroy, Find), used so the game builds and runs without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        internal long creationIndex = -1;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Compares identity only: for a destroyed object Equals(null) is false here, while ==
            // and Unity's Equals both give true.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, true, position, rotation);
        }

        // Takes effect at the end of the current frame; outside a frame (the host's own calls, such
        // as the menu's), at once.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
                return;
            if (Host.inFrame)
                Host.pendingDestroys.Add(obj);
            else
                DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                DestroyNow(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Registry.Live())
                if (o is T t && IsActive(o))
                    found.Add(t);
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Registry.Live())
                if (o is T t && IsActive(o))
                    return t;
            return null;
        }

        static bool IsActive(Object o)
        {
            if (o.destroyed)
                return false;
            if (o is GameObject go)
                return go.activeInHierarchy;
            Component c = o as Component;
            return c != null && c.gameObject_ != null && c.gameObject_.activeInHierarchy;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                Transform parent = go.transform_.parent_;
                if (parent != null)
                    parent.children.Remove(go.transform_);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                // Unity refuses to destroy a Transform on its own.
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                if (c.gameObject_ != null)
                    c.gameObject_.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
            Registry.MarkDirty();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform_.children)
                MarkDestroyed(child.gameObject_);
        }

        // Copies a GameObject hierarchy (the game instantiates prefabs only) with every component
        // and field; references into the original are pointed at their copies.
        static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            // A component passed as original fails this cast with an InvalidCastException; Unity
            // clones its GameObject and returns the copied component.
            GameObject source = (GameObject)original;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneHierarchy(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component c && !(c is Transform))
                    RemapFields(c, map);

            root.name = source.name + "(Clone)";
            // The clone is always active here; Unity keeps the original's active state, so an
            // inactive prefab gives an inactive clone.
            root.SetActive(true);
            if (placed)
            {
                root.transform_.localPosition = position;
                root.transform_.localRotation = rotation;
            }
            // No Awake or OnEnable runs on the copies; Unity calls them inside Instantiate.
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parentCopy, Dictionary<Object, Object> map)
        {
            GameObject copy = (GameObject)source.MemberwiseClone();
            copy.destroyed = false;
            copy.components = new List<Component>();
            map[source] = copy;
            Registry.Register(copy);
            foreach (Component c in source.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and reference values that RemapFields doesn't replace stay shared with the
                // original; Unity copies serialized fields only.
                Component cc = (Component)c.MemberwiseClone();
                cc.destroyed = false;
                cc.started = false;
                cc.gameObject_ = copy;
                copy.components.Add(cc);
                map[c] = cc;
                Registry.Register(cc);
                if (cc is Transform t)
                {
                    copy.transform_ = t;
                    t.children = new List<Transform>();
                    t.parent_ = parentCopy;
                    if (parentCopy != null)
                        parentCopy.children.Add(t);
                }
            }
            foreach (Transform child in source.transform_.children)
                CloneHierarchy(child.gameObject_, copy.transform_, map);
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The reference-typed instance fields declared below Component (game classes and engine
        // components alike); the engine's own bookkeeping in Object and Component is left out.
        static FieldInfo[] ReferenceFields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
                return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType)
                        list.Add(f);
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static void RemapFields(Component copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in ReferenceFields(copy.GetType()))
            {
                object value = f.GetValue(copy);
                if (value == null)
                    continue;
                object mapped = Remap(value, map);
                if (!ReferenceEquals(mapped, value))
                    f.SetValue(copy, mapped);
            }
        }

        // Objects inside the original become their copies; arrays and lists are copied (so the
        // copy doesn't share them) with their Object elements mapped the same way.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                if (array.Rank == 1 && !array.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++)
                    {
                        Object mapped;
                        if (copy.GetValue(i) is Object e && map.TryGetValue(e, out mapped))
                            copy.SetValue(mapped, i);
                    }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)value)
                {
                    Object mapped;
                    copy.Add(e is Object eo && map.TryGetValue(eo, out mapped) ? mapped : e);
                }
                return copy;
            }
            return value;
        }
    }

    // Every live GameObject and component in creation order.
    internal static class Registry
    {
        static readonly List<Object> objects = new List<Object>();
        static long nextIndex;
        static bool dirty;

        internal static long NextIndex
        {
            get { return nextIndex; }
        }

        internal static void Register(Object o)
        {
            o.creationIndex = nextIndex++;
            objects.Add(o);
        }

        internal static void MarkDirty()
        {
            dirty = true;
        }

        internal static List<Object> Live()
        {
            if (dirty)
            {
                objects.RemoveAll(o => o.destroyed);
                dirty = false;
            }
            return objects;
        }

        internal static void Clear()
        {
            foreach (Object o in objects)
                o.destroyed = true;
            objects.Clear();
            dirty = false;
        }
    }
}
