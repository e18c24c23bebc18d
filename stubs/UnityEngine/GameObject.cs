// Stand-in for Unity's GameObject (UnityEngine): live in the active scene at once; AddComponent runs Awake at
// once when the object is active in the hierarchy (else on its first activation). A prefab asset (see
// Resources) is in no scene: it is never active in the hierarchy, updated or found.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform mTransform;
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mAsset;
        internal bool mDontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            mTransform = new Transform();
            Attach(mTransform);
            EngineLoop.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) Add(type);
        }

        public Transform transform { get { return mTransform; } }
        public int layer { get; set; }
        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || !mActiveSelf) return false;
                Transform parent = mTransform.mParent;
                return parent is null ? !mAsset : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Only Awake runs here, on activation. Unity also sends OnEnable when an object becomes
        /// active and OnDisable when it is deactivated, and this stub sends neither.
        /// </summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            mActiveSelf = value;
            if (value) EngineLoop.Awaken(this);
        }

        /// <summary>
        /// The name is compared whole, so a name containing '/' is never treated as a path here. In
        /// Unity such a name walks the hierarchy like a path.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.Objects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T));
        }

        // Components named by [RequireComponent] come first; adding a RectTransform replaces the Transform.
        internal Component Add(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(mTransform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.TakeOver(mTransform);
                    mComponents[mComponents.IndexOf(mTransform)] = rect;
                    mTransform.mDestroyed = true;
                    mTransform = rect;
                    rect.mGameObject = this;
                    EngineLoop.Register(rect);
                }
                return mTransform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                // Only the first type a RequireComponent names is added here, while Unity adds
                // each of the up to three types it names.
                if (require.m_Type0 != null && GetComponent(require.m_Type0) == null) Add(require.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) EngineLoop.Awake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            EngineLoop.Register(c);
        }

        Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in mComponents)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        // Depth first, this object first.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.mComponents)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in go.mTransform.mChildren) Collect(child.gameObject, includeInactive, found);
        }

        // This object, then up through its parents.
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = mTransform; t is not null; t = t.mParent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }
}
