// Stand-in for UnityEngine (frame loop): the host-driven Engine, Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Frame clock, advanced by Engine.Tick.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    /// <summary>Suspends a coroutine for the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>An operation (scene load) that the stand-in completes at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of iterators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
        internal int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }
    }

    /// <summary>
    /// Host side of the engine stand-in: drives frames, lifecycle messages, coroutines and destruction.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Raised at the end of every Tick, after LateUpdate, with the delta time.</summary>
        public static event Action<float> Ticked;

        /// <summary>
        /// Advances time by deltaTime seconds and runs one frame: pending Start, Update, coroutines,
        /// LateUpdate, Ticked, then the destructions requested with Object.Destroy.
        /// </summary>
        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (Behaviour b in ActiveBehaviours().Where(b => !b.started))
            {
                if (b.isActiveAndEnabled && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            SendToStarted("Update");
            RunCoroutines();
            SendToStarted("LateUpdate");
            Ticked?.Invoke(deltaTime);

            Object[] due = _pendingDestroy.ToArray();
            _pendingDestroy.Clear();
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
        }

        /// <summary>Raised first by Reset, for stand-ins that keep running state between frames.</summary>
        public static event Action Resetting;

        /// <summary>Forgets every scene object, coroutine, registered resource, scene and the clock (for tests).</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in _objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            _objects.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            Resources.Clear();
            SceneManagement.SceneManager.Clear();
            PlayerPrefs.Forget();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script.</summary>
        public static void SendApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);

        /// <summary>Sends OnApplicationQuit to every active script.</summary>
        public static void SendApplicationQuit() => SendToAll("OnApplicationQuit");

        /// <summary>
        /// A tap on the object: OnMouseDown, OnMouseUp, OnMouseUpAsButton to its scripts, then its Button's
        /// onClick if the button is interactable.
        /// </summary>
        public static void Tap(GameObject target)
        {
            if (!target || !target.activeInHierarchy)
            {
                return;
            }
            // No collider or raycast is needed here, while in Unity the OnMouse messages reach
            // only objects with a collider under the pointer.
            foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
            {
                foreach (Behaviour b in target.components.OfType<Behaviour>().ToArray())
                {
                    if (b.isActiveAndEnabled)
                    {
                        Send(b, message);
                    }
                }
            }
            var button = target.GetComponent<UI.Button>();
            if (button && button.isActiveAndEnabled && button.IsInteractable())
            {
                button.onClick.Invoke();
            }
        }

        /// <summary>
        /// Creates a prefab asset (no lifecycle, not in the scene). Build a prefab hierarchy by passing the
        /// parent; add components after parenting.
        /// </summary>
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, true, typeof(Transform));
            if (parent is not null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        internal static void Register(GameObject go)
        {
            go.sceneName = SceneManagement.SceneManager.CreationScene;
            _objects.Add(go);
        }

        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            _objects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MarkAsset(child.go);
            }
        }

        internal static GameObject[] LiveObjects() => _objects.Where(o => !o.destroyed).ToArray();

        private static Behaviour[] ActiveBehaviours()
            => LiveObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToArray();

        private static void SendToStarted(string message)
        {
            foreach (Behaviour b in ActiveBehaviours())
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Send(b, message);
                }
            }
        }

        private static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in ActiveBehaviours())
            {
                if (b.awoken && b.IsAlive && b.go.activeInHierarchy)
                {
                    Send(b, message, args);
                }
            }
        }

        /// <summary>Calls a message method (any visibility, inherited) if the behaviour declares one.</summary>
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m == null || m.GetParameters().Length != args.Length)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, args.Length == 0 ? null : args);
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
                if (found != null)
                {
                    break;
                }
            }
            return _methods[(type, name)] = found;
        }

        /// <summary>While a scene loads, its scripts wake only once all its objects exist, as in Unity.</summary>
        internal static List<Behaviour> LoadingScene;

        internal static void Activate(Behaviour b)
        {
            if (!b.IsAlive || b.go.isAsset || !b.go.activeInHierarchy)
            {
                return;
            }
            if (LoadingScene != null)
            {
                LoadingScene.Add(b);
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.IsAlive && b.go.activeInHierarchy)
            {
                Send(b, "OnEnable");
            }
        }

        /// <summary>Runs OnEnable (and first Awake) or OnDisable down a hierarchy whose activeInHierarchy changed.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
            {
                if (nowActive)
                {
                    Activate(b);
                }
                else
                {
                    if (b.awoken && b.enabled)
                    {
                        Send(b, "OnDisable");
                    }
                    StopCoroutines(c => c.owner == b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeSelf)
                {
                    ActiveChanged(child.go, nowActive);
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (!Object.IsNull(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.parentRef?.children.Remove(go.transform);
                DestroyHierarchy(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                EndLife(c, c.go.activeInHierarchy);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                // Any other object, such as a ScriptableObject, is only flagged as destroyed here,
                // with no OnDisable or OnDestroy, while Unity sends both to a ScriptableObject it
                // destroys.
                obj.destroyed = true;
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyHierarchy(child.go);
            }
            foreach (Component c in go.components.ToArray())
            {
                EndLife(c, active);
                c.destroyed = true;
            }
            go.destroyed = true;
            _objects.Remove(go);
        }

        private static void EndLife(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken && !c.go.isAsset)
            {
                if (active && b.enabled)
                {
                    Send(b, "OnDisable");
                }
                Send(b, "OnDestroy");
                StopCoroutines(r => r.owner == b);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.IsAlive || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in _coroutines.Where(c => match(c)))
            {
                c.done = true;
            }
            _coroutines.RemoveAll(c => c.done);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!c.done && c.lastFrame != Time.frameCount && Ready(c))
                {
                    Step(c);
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Anything else yielded, such as null or an AsyncOperation, lets the coroutine go on at
        /// the next frame's coroutine pass, while Unity waits until an AsyncOperation is done.
        /// </summary>
        private static bool Ready(Coroutine c) => c.waitingOn switch
        {
            WaitForSeconds _ => Time.time >= c.resumeAt,
            Coroutine other => other.done,
            _ => true,
        };

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = top.Current;
                if (top.Current is WaitForSeconds w)
                {
                    c.resumeAt = Time.time + w.seconds;
                }
                return;
            }
            c.done = true;
        }
    }
}
