// Stand-in for UnityEngine (assets): Resources registry filled by the host, and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Assets by path. The host registers them (Register); the game loads them.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: registers an asset under a path. A game object becomes a prefab asset.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.isAsset)
            {
                go.transform.parentRef?.children.Remove(go.transform);
                go.transform.parentRef = null;
                Engine.MarkAsset(go);
            }
            _assets[path] = asset;
        }

        /// <summary>The asset at path, or for a component type the component of the prefab there; null if none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!_assets.TryGetValue(path, out Object asset) || Object.IsNull(asset))
            {
                return null;
            }
            return asset as T ?? (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null);
        }

        /// <summary>Assets are kept by the registry; nothing to free.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        internal static void Clear() => _assets.Clear();
    }

    /// <summary>
    /// Instantiate: clones a game object hierarchy. New components get their constructors run, then serialized
    /// fields (public or [SerializeField]; every field for engine stand-in types) are copied; arrays, lists
    /// and [Serializable] classes are copied deeply, and references into the original hierarchy are remapped
    /// to the clones.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;

        /// <summary>Without a parent the clone takes the original's world pose; with one, its local pose.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source is null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneObjects(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
            root.name = source.name + "(Clone)";
            if (Object.IsNull(parent))
            {
                root.transform.localPosition = source.transform.position;
                root.transform.localRotation = source.transform.rotation;
            }
            else
            {
                root.transform.SetParent(parent, false);
            }
            if (Object.IsNull(parent) || !parent.go.isAsset)
            {
                Bring(root, root.transform.parentRef?.go.sceneName);
                if (root.activeInHierarchy)
                {
                    Engine.ActiveChanged(root, true);
                }
            }
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        private static GameObject CloneObjects(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true, source.transform.GetType()) { tag = source.tag };
            if (!source.activeSelf)
            {
                go.SetActive(false);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyPose(source.transform);
            foreach (Component c in source.components.Skip(1))
            {
                var clone = (Component)Create(c.GetType());
                clone.go = go;
                go.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneObjects(child.go, map);
                childClone.transform.parentRef = go.transform;
                go.transform.children.Add(childClone.transform);
            }
            return go;
        }

        /// <summary>Turns the cloned hierarchy (built as an asset) into live scene objects.</summary>
        private static void Bring(GameObject go, string sceneName)
        {
            go.isAsset = false;
            Engine.Register(go);
            if (sceneName != null)
            {
                go.sceneName = sceneName;
            }
            foreach (Transform child in go.transform.children)
            {
                Bring(child.go, go.sceneName);
            }
        }

        private static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == StubAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = engineType || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly);
                    if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && TryCopy(f.GetValue(from), map, depth, out object value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            switch (value)
            {
                // A null is copied as null here, whereas Unity's serializer gives a null field of
                // a [Serializable] class type a new default instance.
                case null:
                case string _:
                    return true;
                case Object o:
                    copy = map.TryGetValue(o, out object mapped) ? mapped : o;
                    return true;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (TryCopy(array.GetValue(i), map, depth + 1, out object item))
                        {
                            newArray.SetValue(item, i);
                        }
                    }
                    copy = newArray;
                    return true;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object element in list)
                    {
                        newList.Add(TryCopy(element, map, depth + 1, out object item) ? item : null);
                    }
                    copy = newList;
                    return true;
            }
            Type type = value.GetType();
            // Any struct is copied as it is here: it needs no [Serializable] mark, and Object
            // references inside it are not remapped. Unity copies only structs it can serialize
            // (its own or ones marked [Serializable]) and remaps references inside them.
            if (type.IsValueType)
            {
                return true;
            }
            if (depth < 10 && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace ?? "").StartsWith("System"))
            {
                copy = Create(type);
                CopyFields(value, copy, map, depth + 1);
                return true;
            }
            return false;
        }
    }
}
