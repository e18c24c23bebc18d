// Stand-in for Unity's player loop (UnityEngine; stand-in-only API): a host or test advances one frame with
// Step. Order: Time, pending Start()s, ITicked.Tick, Update(), tweens, LateUpdate(), ILateTicked.LateTick, due
// invokes, deferred destroys. Messages are found by name at any visibility; an exception in one is logged and the frame goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A component ticked each frame after Start and before Update while it is active (and enabled).
    internal interface ITicked
    {
        void Tick(float deltaTime);
    }

    // A component ticked each frame after every LateUpdate while it is active (and enabled): IK solves last.
    internal interface ILateTicked
    {
        void LateTick();
    }

    public static class EngineLoop
    {
        sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time, repeatRate;
        }

        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<Component> sComponents = new List<Component>();
        static readonly List<Invocation> sInvokes = new List<Invocation>();
        static readonly List<(Object target, float time)> sDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();

        internal static event Action<float> onTweens;

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (Component c in Components())
            {
                if (c is MonoBehaviour && c.mAwoken && !c.mStarted && Runs(c))
                {
                    c.mStarted = true;
                    Send(c, "Start");
                }
            }
            foreach (Component c in Components())
            {
                if (c is ITicked t && Runs(c)) t.Tick(deltaTime);
            }
            Send("Update");
            onTweens?.Invoke(deltaTime);
            Send("LateUpdate");
            foreach (Component c in Components())
            {
                if (c is ILateTicked t && Runs(c)) t.LateTick();
            }
            RunInvokes();
            RunDestroys();
        }

        public static void SendApplicationFocus(bool focus)
        {
            foreach (Component c in Components())
            {
                if (c is MonoBehaviour && Runs(c)) Send(c, "OnApplicationFocus", focus);
            }
        }

        // Components assignable to T on live objects active in the hierarchy.
        internal static List<T> Live<T>() where T : class
        {
            var found = new List<T>();
            foreach (Component c in Components())
            {
                if (c is T t && c.mGameObject.activeInHierarchy) found.Add(t);
            }
            return found;
        }

        internal static void Register(GameObject go) { sObjects.Add(go); }
        internal static void Register(Component c) { sComponents.Add(c); }

        // Snapshots, so objects may come and go while one is walked.
        internal static GameObject[] Objects()
        {
            sObjects.RemoveAll(go => go.mDestroyed);
            return sObjects.ToArray();
        }

        static Component[] Components()
        {
            sComponents.RemoveAll(c => c.mDestroyed);
            return sComponents.ToArray();
        }

        static bool Runs(Component c)
        {
            return !c.mDestroyed && c.mGameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        static void Send(string message)
        {
            foreach (Component c in Components())
            {
                if (c is MonoBehaviour && c.mStarted && Runs(c)) Send(c, message);
            }
        }

        // False when the component's class declares no such method.
        static bool Send(Component c, string message, params object[] args)
        {
            MethodInfo m = Message(c.GetType(), message, args.Length);
            if (m == null) return false;
            try
            {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            return true;
        }

        // The nearest declaration up the class chain, any visibility (a virtual one dispatches as usual).
        static MethodInfo Message(Type type, string name, int parameterCount)
        {
            if (sMessages.TryGetValue((type, name), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount) { found = m; break; }
                }
            }
            sMessages[(type, name)] = found;
            return found;
        }

        internal static void Awake(Component c)
        {
            if (c is ParticleSystem ps && !ps.mAwoken)
            {
                ps.mAwoken = true;
                if (ps.playOnAwake) ps.Play();
            }
            if (!(c is MonoBehaviour) || c.mAwoken) return;
            c.mAwoken = true;
            Send(c, "Awake");
        }

        // Runs the pending Awakes of an object and its descendants that are active in the hierarchy.
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!c.mDestroyed && go.activeInHierarchy) Awake(c);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray()) Awaken(child.gameObject);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeatRate)
        {
            sInvokes.Add(new Invocation { target = target, method = method, time = Time.time + delay, repeatRate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            sInvokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in sInvokes.ToArray())
            {
                if (i.target.mDestroyed) sInvokes.Remove(i);
                if (i.time > Time.time || !sInvokes.Contains(i)) continue;
                if (i.repeatRate > 0f) i.time += i.repeatRate;
                else sInvokes.Remove(i);
                if (!Send(i.target, i.method)) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            sDestroys.Add((target, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var d in sDestroys.ToArray())
            {
                if (d.time > Time.time) continue;
                sDestroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        // OnDestroy goes to every awoken behaviour first (the objects are still alive then); a GameObject takes
        // its children with it.
        internal static void DestroyNow(Object target)
        {
            if (target.mDestroyed) return;
            if (target is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.mComponents.ToArray())
                    {
                        if (c.mAwoken && !c.mDestroyed) Send(c, "OnDestroy");
                    }
                }
                if (go.mDestroyed) return;
                go.mTransform.mParent?.mChildren.Remove(go.mTransform);
                foreach (GameObject g in all)
                {
                    g.mDestroyed = true;
                    foreach (Component c in g.mComponents) c.mDestroyed = true;
                }
            }
            else if (target is Component c)
            {
                if (c is Transform) return;
                if (c.mAwoken) Send(c, "OnDestroy");
                c.mDestroyed = true;
                c.mGameObject.mComponents.Remove(c);
            }
            else
            {
                target.mDestroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.mTransform.mChildren) Collect(child.gameObject, all);
        }
    }
}
