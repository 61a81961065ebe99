// Stand-in for UnityEngine (engine core): objects with Unity's null semantics, game objects, components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private string _name;
        [NonSerialized] internal bool destroyed;

        /// <summary>
        /// The name stays readable after destruction in this stub, while Unity throws a
        /// MissingReferenceException when a destroyed object's name is read.
        /// </summary>
        public virtual string name { get => _name; set => _name = value; }

        internal virtual bool IsAlive => !destroyed;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || !o.IsAlive;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);

        /// <summary>Destroys the object at the end of the current frame (Engine.Tick).</summary>
        public static void Destroy(Object obj) => Engine.DestroyLater(obj);

        /// <summary>
        /// A prefab made with Engine.CreatePrefab is destroyed like a scene object here, while
        /// Unity refuses to destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType<Object>().FirstOrDefault(type.IsInstanceOfType);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    found.Add(g);
                }
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    /// <summary>A node of the scene: a name, an active flag, a transform and components.</summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal string sceneName;
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, false, typeof(Transform))
        {
        }

        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            isAsset = asset;
            if (transformType != null)
            {
                var t = (Transform)Activator.CreateInstance(transformType, true);
                t.go = this;
                components.Add(t);
            }
            if (!asset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
            => _activeSelf && (transform.parentRef is null || transform.parentRef.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (!isAsset && was != activeInHierarchy)
            {
                Engine.ActiveChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform.GetType() == type ? transform : ReplaceTransform(type);
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b && !isAsset && activeInHierarchy)
            {
                Engine.Activate(b);
            }
            return c;
        }

        private Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = this;
            t.CopyPose(old);
            t.parentRef = old.parentRef;
            t.parentRef?.children.Insert(t.parentRef.children.IndexOf(old), t);
            t.parentRef?.children.Remove(old);
            foreach (Transform child in old.children)
            {
                child.parentRef = t;
                t.children.Add(child);
            }
            old.destroyed = true;
            components[0] = t;
            return t;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.go.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.parentRef)
            {
                if (t.go.activeInHierarchy)
                {
                    T c = t.go.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        /// <summary>Finds an active game object by name.</summary>
        public static GameObject Find(string name)
            => Engine.LiveObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    /// <summary>Something attached to a game object.</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        internal override bool IsAlive => !destroyed && go is not null && !go.destroyed;

        /// <summary>
        /// After destruction this still returns the stored game object, while Unity throws a
        /// MissingReferenceException on a destroyed component.
        /// </summary>
        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    /// <summary>A component that can be enabled; gets the lifecycle messages.</summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (awoken && IsAlive && !go.isAsset && go.activeInHierarchy)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && IsAlive && go.activeInHierarchy;
    }

    /// <summary>Base of game scripts: lifecycle messages and coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine);

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);
    }

    /// <summary>Data asset base.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, while Unity also sends Awake and OnEnable to a newly
        /// created ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
