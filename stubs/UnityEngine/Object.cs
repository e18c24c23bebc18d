// Stand-in for Unity's Object (UnityEngine): a destroyed object == null and is false; Destroy takes effect at
// the end of the frame, DestroyImmediate at once; Instantiate clones a GameObject with its children and
// components (field values copied, references into the cloned hierarchy pointed at the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string mName = "";
        internal bool mDestroyed;

        // A component shares its GameObject's name.
        public string name
        {
            get { return this is Component c ? c.gameObject.name : mName; }
            set { if (this is Component c) c.gameObject.name = value; else mName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) EngineLoop.DestroyNow(obj);
        }

        // Kept when a scene loads (it counts for a root object).
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.mDontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var found = EngineLoop.Live<T>();
            return found.Count > 0 ? found[0] : null;
        }

        // The clone keeps the original's world pose and sits at the root.
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false);
        }

        // The clone's local pose under parent is the original's local pose.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true);
        }

        static Object Clone(Object original, Transform parent, bool underParent)
        {
            var map = new Dictionary<Object, Object>();
            if (original is GameObject go) return CloneTree(go, parent, underParent, map);
            if (original is Component c)
            {
                CloneTree(c.gameObject, parent, underParent, map);
                return map[c];
            }
            var copy = (Object)original.MemberwiseClone();
            copy.mName = original.mName + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, bool underParent, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CopyObjects(original, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.name = original.name + "(Clone)";
            Transform t = root.transform;
            if (underParent && parent is not null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            else
            {
                t.mLocalPosition = original.transform.position;
                t.mLocalRotation = original.transform.rotation;
            }
            EngineLoop.Awaken(root);
            return root;
        }

        // Makes the clone objects with their components (no Awake yet) and links the hierarchy.
        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name);
            if (source.transform is RectTransform) copy.Add(typeof(RectTransform));
            copy.layer = source.layer;
            copy.mActiveSelf = source.mActiveSelf;
            Transform st = source.transform, ct = copy.transform;
            ct.mLocalPosition = st.mLocalPosition;
            ct.mLocalRotation = st.mLocalRotation;
            ct.mLocalScale = st.mLocalScale;
            map[source] = copy;
            map[st] = ct;
            pairs.Add((st, ct));
            foreach (var c in source.mComponents)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in st.mChildren)
            {
                Transform cct = CopyObjects(child.gameObject, map, pairs).transform;
                cct.mParent = ct;
                ct.mChildren.Add(cct);
            }
            return copy;
        }

        // Every instance field below Component (Transform's pose is copied above). Delegates and [NonSerialized]
        // fields are not copied, as Unity does not serialize them.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), map));
                }
            }
        }

        // Objects inside the hierarchy map to their clones; arrays and List<> are copied shallowly; any other
        // reference keeps the clone's own instance made by its constructor, else it is shared.
        static object CopyValue(object value, object own, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)value) list.Add(Remap(e, map));
                return list;
            }
            return own ?? value;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
        }
    }
}
