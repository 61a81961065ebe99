/*
 * Fills newly made objects so that game components find something in every serialized slot they
 * read. NewObject makes each object: a prefab through Engine when the builder is for assets,
 * otherwise a plain scene object. AddSingleton records a component under its exact type, so that
 * later fields of that type reuse it. FillAll runs Fill on every behaviour under an object, and
 * Fill walks SerializedReferences, handing each empty reference, array or list to Create. Create
 * may build a new component and fill it one level shallower. Singletons must be added before the
 * objects that should point at them are filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Zenject;

namespace IdleMarket.Example
{
    /// <summary>
    /// Builds objects in their plainest form, as the Unity editor's scene and prefabs would hold
    /// them: every serialized reference that is left unset gets a blank object of its type (a
    /// scene singleton of that type where one exists), and empty arrays of objects get a few
    /// spread-out elements, so that paths and slots have points.
    /// </summary>
    public class SceneBuilder
    {
        /// <summary>
        /// Number of elements given to each empty array or list of objects; with Create's 2-unit
        /// spacing, elements 0 to 3 sit at x 0, 2, 4 and 6.
        /// </summary>
        private const int ArrayLength = 4;
        /// <summary>
        /// Starting depth for Fill: the root is filled at 4 and the components it creates at 3,
        /// down to 1. Components created at depth 1 are left unfilled, so types that reference each
        /// other cannot recurse forever.
        /// </summary>
        private const int MaxDepth = 4;
        /// <summary>
        /// Keyed by exact type, so a field declared as a base type finds no match; a later
        /// AddSingleton of the same type replaces the entry.
        /// </summary>
        private readonly Dictionary<Type, Component> _singletons = new Dictionary<Type, Component>();
        private readonly bool _asset;

        public SceneBuilder(bool asset)
        {
            _asset = asset;
        }

        public Component AddSingleton(Type type, Transform parent = null)
        {
            Component component = NewObject(type.Name, parent).AddComponent(type);
            _singletons[type] = component;
            return component;
        }

        /// <summary>A blank object; it has a RectTransform, so that UI code can lay it out.</summary>
        public GameObject NewObject(string name, Transform parent = null)
        {
            GameObject go = _asset ? Engine.CreatePrefab(name, parent) : new GameObject(name);
            // Only plain scene objects are parented here; in asset mode the parent has already
            // been passed to Engine.CreatePrefab.
            if (!_asset && parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Fills every component of the object and of its children.</summary>
        public void FillAll(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Fill(behaviour, MaxDepth);
            }
        }

        public void Fill(Component component, int depth = MaxDepth)
        {
            if (depth <= 0)
            {
                return;
            }
            foreach (FieldInfo field in SerializedReferences(component.GetType()))
            {
                object value = field.GetValue(component);
                Type type = field.FieldType;
                if (IsObjectType(type))
                {
                    // The second test catches a destroyed Unity object: UnityEngine.Object's
                    // operator makes it compare equal to null while the reference itself is not
                    // null.
                    if (value == null || (value is UnityEngine.Object o && o == null))
                    {
                        // A behaviour of that type on the object itself is the one the editor links.
                        Component own = typeof(MonoBehaviour).IsAssignableFrom(type) ? component.GetComponent(type) : null;
                        // Without such a behaviour, a new child named after the field is made,
                        // with leading underscores trimmed, so "_visualMan" becomes "visualMan".
                        field.SetValue(component, own != null ? own : Create(type, Label(field.Name), component.transform, 0, depth));
                    }
                }
                else if (type.IsArray && IsObjectType(type.GetElementType()))
                {
                    // An array that already has elements is kept as the scene set it; array
                    // elements are named after the field plus their index, e.g. "visualMan0".
                    if (value == null || ((Array)value).Length == 0)
                    {
                        Array array = Array.CreateInstance(type.GetElementType(), ArrayLength);
                        for (int i = 0; i < ArrayLength; i++)
                        {
                            array.SetValue(Create(type.GetElementType(), Label(field.Name) + i, component.transform, i, depth), i);
                        }
                        field.SetValue(component, array);
                    }
                }
                else if (value == null && (type.IsArray || type == typeof(string) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) && !IsListOfObjects(type))
                {
                    // Unity's serializer never leaves a list or a string null.
                    field.SetValue(component, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : type == typeof(string) ? "" : Activator.CreateInstance(type));
                }
                else if (IsListOfObjects(type))
                {
                    // A null list is created first. A list that already holds elements is left as
                    // it is, and either way the list is stored back in the field.
                    var list = (IList)value ?? (IList)Activator.CreateInstance(type);
                    if (list.Count == 0)
                    {
                        for (int i = 0; i < ArrayLength; i++)
                        {
                            list.Add(Create(type.GetGenericArguments()[0], Label(field.Name) + i, component.transform, i, depth));
                        }
                    }
                    field.SetValue(component, list);
                }
            }
        }

        private object Create(Type type, string name, Transform parent, int index, int depth)
        {
            // A destroyed singleton fails the null check, and a new object is built in its place.
            if (_singletons.TryGetValue(type, out Component singleton) && singleton != null)
            {
                return singleton;
            }
            // No instance can be made of these types, so the field stays null.
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            // Covers every type that is neither a component nor a GameObject; the true argument
            // lets Activator use a non-public constructor.
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                // An asset (mesh, clip, material, sprite...): a blank one.
                var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            GameObject go = NewObject(name, parent);
            // Array and list elements step 2 units along x, so index 3 lands at x 6; a single
            // reference gets index 0 and stays at the origin.
            go.transform.localPosition = new Vector3(index * 2f, 0f, 0f);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            Component component = go.AddComponent(type);
            if (component is MonoBehaviour)
            {
                Fill(component, depth - 1);
            }
            return component;
        }

        private static string Label(string fieldName)
        {
            return fieldName.TrimStart('_');
        }

        private static bool IsListOfObjects(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(type.GetGenericArguments()[0]);
        }

        private static bool IsObjectType(Type type)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsInterface;
        }

        /// <summary>Public or [SerializeField] fields declared by the game's own classes.</summary>
        private static IEnumerable<FieldInfo> SerializedReferences(Type type)
        {
            // Stops at the first base type from Unity's own assembly, so fields declared by
            // MonoBehaviour and Component are never filled.
            for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                    // Fields marked [Inject] are left for the container, which GameHost runs
                    // through InjectGameObject after FillAll.
                    if (serialized && !field.IsDefined(typeof(InjectAttribute), true) && !field.IsInitOnly)
                    {
                        yield return field;
                    }
                }
            }
        }
    }
}
