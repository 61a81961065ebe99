// Stand-in for Zenject (dependency injection): the container - bindings, scopes, ids, constructor and member injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum BindSource
    {
        NewObject,
        Instance,
        ComponentInHierarchy
    }

    /// <summary>
    /// One binding statement: the contracts it answers, its id, and how the object is obtained.
    /// </summary>
    internal class Binding
    {
        public readonly List<Type> Contracts = new List<Type>();
        public object Id;
        public Type Concrete;
        public BindSource Source;
        public bool Single;
        public object Instance;
    }

    /// <summary>
    /// An extra argument handed to Instantiate or a factory, matched by type to a parameter or member.
    /// </summary>
    internal class ExtraArg
    {
        public Type Type;
        public object Value;
        public bool Used;
    }

    /// <summary>
    /// Holds the bindings and builds and injects objects from them.
    /// </summary>
    public class DiContainer
    {
        private const BindingFlags DeclaredMembers =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly HashSet<Type> _underConstruction = new HashSet<Type>();

        public DiContainer()
        {
            Bind<DiContainer>().FromInstance(this);
        }

        #region Binding

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            var binding = new Binding { Concrete = typeof(TContract) };
            binding.Contracts.Add(typeof(TContract));
            _bindings.Add(binding);
            return new ConcreteIdBinderGeneric<TContract>(binding);
        }

        /// <summary>
        /// Binds T and every interface it implements to one T.
        /// </summary>
        public ConcreteIdBinderGeneric<TContract> BindInterfacesAndSelfTo<TContract>()
        {
            var binder = Bind<TContract>();
            binder.Binding.Contracts.AddRange(typeof(TContract).GetInterfaces());
            return binder;
        }

        /// <summary>
        /// Binds one shared TFactory; its Create builds TValue through this container.
        /// </summary>
        public ConcreteIdBinderGeneric<TFactory> BindFactory<TParam1, TParam2, TValue, TFactory>()
            where TFactory : Factory<TParam1, TParam2, TValue>
        {
            return Bind<TFactory>().AsSingle();
        }

        #endregion

        #region Resolving

        public T Resolve<T>()
        {
            TryResolveValue(typeof(T), null, false, new List<ExtraArg>(), "Resolve", out var value);
            return (T)value;
        }

        public T ResolveId<T>(object id)
        {
            TryResolveValue(typeof(T), id, false, new List<ExtraArg>(), "ResolveId", out var value);
            return (T)value;
        }

        private bool TryResolveValue(Type type, object id, bool optional, List<ExtraArg> args, string context, out object value)
        {
            if (id == null)
            {
                var arg = args.FirstOrDefault(a => !a.Used && type.IsAssignableFrom(a.Type));
                if (arg != null)
                {
                    arg.Used = true;
                    value = arg.Value;
                    return true;
                }
            }

            Binding found = null;
            foreach (var binding in _bindings)
            {
                if (!Equals(binding.Id, id) || !binding.Contracts.Contains(type))
                {
                    continue;
                }
                if (found != null)
                {
                    throw new ZenjectException($"Found several bindings for {Describe(type, id)} while {context}");
                }
                found = binding;
            }

            if (found == null)
            {
                if (!optional)
                {
                    throw new ZenjectException($"Unable to resolve {Describe(type, id)} while {context}");
                }
                value = null;
                return false;
            }

            value = GetInstance(found, context);
            return true;
        }

        private object GetInstance(Binding binding, string context)
        {
            if (binding.Source == BindSource.Instance)
            {
                return binding.Instance;
            }

            bool single = binding.Single;
            if (single && _singletons.TryGetValue(binding.Concrete, out var shared))
            {
                return shared;
            }

            if (binding.Source == BindSource.ComponentInHierarchy)
            {
                // FindObjectOfType returns only active components. Zenject's
                // FromComponentInHierarchy includes inactive ones by default.
                Object component = Object.FindObjectOfType(binding.Concrete);
                if (component == null)
                {
                    throw new ZenjectException($"No live {binding.Concrete.Name} in the scene while {context}");
                }
                if (single)
                {
                    _singletons[binding.Concrete] = component;
                }
                return component;
            }

            // A singleton is registered before its members are injected, so member cycles resolve.
            Action<object> onConstructed = null;
            if (single)
            {
                onConstructed = obj => _singletons[binding.Concrete] = obj;
            }
            return Create(binding.Concrete, new List<ExtraArg>(), onConstructed);
        }

        private static string Describe(Type type, object id)
        {
            return id == null ? type.Name : $"{type.Name} (Id '{id}')";
        }

        #endregion

        #region Instantiating

        /// <summary>
        /// Builds a new object: the constructor with most parameters (or the [Inject] one), then
        /// [Inject] fields, properties and methods. A component type gets a new game object,
        /// injected before it wakes.
        /// </summary>
        public T Instantiate<T>()
        {
            return (T)Create(typeof(T), new List<ExtraArg>(), null);
        }

        internal object InstantiateExplicit(Type concreteType, Type[] argTypes, object[] argValues)
        {
            var args = argTypes.Select((t, i) => new ExtraArg { Type = t, Value = argValues[i] }).ToList();
            return Create(concreteType, args, null);
        }

        /// <summary>
        /// Clones the prefab under the parent and injects every MonoBehaviour of the clone before
        /// it wakes up.
        /// </summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            return InstantiatePrefabCore(prefab, parentTransform, null, out _);
        }

        /// <summary>
        /// Like InstantiatePrefab, returning the clone's T (the root's first).
        /// </summary>
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform)
        {
            InstantiatePrefabCore(prefab, parentTransform, typeof(T), out var main);
            return (T)(object)main;
        }

        private GameObject InstantiatePrefabCore(Object prefab, Transform parent, Type mainType, out Component main)
        {
            GameObject source = prefab as GameObject;
            if (source == null && prefab is Component prefabComponent)
            {
                source = prefabComponent.gameObject;
            }
            if (source == null)
            {
                throw new ZenjectException("InstantiatePrefab needs a GameObject or component prefab");
            }

            // The clone is made inactive, so Awake and OnEnable run after injection.
            bool wasActive = source.activeSelf;
            source.SetActive(false);
            GameObject clone;
            try
            {
                clone = (GameObject)(parent != null ? Object.Instantiate((Object)source, parent) : Object.Instantiate((Object)source));
            }
            finally
            {
                source.SetActive(wasActive);
            }

            var components = clone.GetComponentsInChildren<Component>(true);
            main = mainType == null ? null : components.FirstOrDefault(mainType.IsInstanceOfType);
            if (mainType != null && main == null)
            {
                throw new ZenjectException($"Prefab {source.name} has no {mainType.Name}");
            }

            foreach (var component in components)
            {
                if (component is MonoBehaviour)
                {
                    InjectMembers(component, new List<ExtraArg>());
                }
            }

            if (wasActive)
            {
                clone.SetActive(true);
            }
            return clone;
        }

        private object Create(Type type, List<ExtraArg> args, Action<object> onConstructed)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException($"Cannot instantiate abstract type {type.Name}; bind it To<> a concrete type");
            }

            object obj;
            // A component type gets a new game object here. Zenject's Instantiate refuses
            // component types and asks for InstantiateComponent or one of the prefab methods.
            if (typeof(Component).IsAssignableFrom(type))
            {
                var gameObject = new GameObject(type.Name);
                gameObject.SetActive(false);
                obj = gameObject.AddComponent(type);
                onConstructed?.Invoke(obj);
                InjectMembers(obj, args);
                gameObject.SetActive(true);
            }
            else
            {
                var constructor = PickConstructor(type);
                if (!_underConstruction.Add(type))
                {
                    throw new ZenjectException($"Circular constructor dependency on {type.Name}");
                }
                try
                {
                    var values = constructor.GetParameters()
                        .Select(p => ResolveParameter(p, args, "constructing " + type.Name))
                        .ToArray();
                    obj = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
                }
                finally
                {
                    _underConstruction.Remove(type);
                }
                onConstructed?.Invoke(obj);
                InjectMembers(obj, args);
            }

            CheckAllUsed(args, type.Name);
            return obj;
        }

        private static ConstructorInfo PickConstructor(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
            if (constructors.Length == 0)
            {
                constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            }
            if (constructors.Length == 0)
            {
                throw new ZenjectException($"{type.Name} has no constructor");
            }
            return constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttributeBase), false))
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).First();
        }

        private object ResolveParameter(ParameterInfo parameter, List<ExtraArg> args, string context)
        {
            var attribute = parameter.GetCustomAttribute<InjectAttributeBase>(false);
            bool optional = (attribute != null && attribute.Optional) || parameter.HasDefaultValue;
            if (TryResolveValue(parameter.ParameterType, attribute?.Id, optional, args,
                    context + " (parameter " + parameter.Name + ")", out var value))
            {
                return value;
            }
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        private static void CheckAllUsed(List<ExtraArg> args, string target)
        {
            var unused = args.FirstOrDefault(a => !a.Used);
            if (unused != null)
            {
                throw new ZenjectException($"Extra argument of type {unused.Type.Name} was not used by {target}");
            }
        }

        #endregion

        #region Injecting

        /// <summary>
        /// Fills the [Inject] fields and properties of an existing object (base classes first), then
        /// calls its [Inject] methods.
        /// </summary>
        public void Inject(object injectable)
        {
            InjectMembers(injectable, new List<ExtraArg>());
        }

        /// <summary>
        /// Injects every MonoBehaviour on the game object and its children (inactive ones too).
        /// </summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                InjectMembers(behaviour, new List<ExtraArg>());
            }
        }

        private void InjectMembers(object obj, List<ExtraArg> args)
        {
            var hierarchy = new List<Type>();
            for (var type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                hierarchy.Insert(0, type);
            }
            string context = "injecting " + obj.GetType().Name;

            foreach (var type in hierarchy)
            {
                foreach (var field in type.GetFields(DeclaredMembers))
                {
                    var attribute = field.GetCustomAttribute<InjectAttributeBase>(false);
                    if (attribute != null && TryResolveValue(field.FieldType, attribute.Id, attribute.Optional, args,
                            context + "." + field.Name, out var value))
                    {
                        field.SetValue(obj, value);
                    }
                }
                foreach (var property in type.GetProperties(DeclaredMembers))
                {
                    var attribute = property.GetCustomAttribute<InjectAttributeBase>(false);
                    if (attribute != null && TryResolveValue(property.PropertyType, attribute.Id, attribute.Optional, args,
                            context + "." + property.Name, out var value))
                    {
                        property.SetValue(obj, value);
                    }
                }
            }

            // An overridden [Inject] method is called once (virtual dispatch reaches the override).
            var called = new HashSet<MethodInfo>();
            foreach (var type in hierarchy)
            {
                foreach (var method in type.GetMethods(DeclaredMembers))
                {
                    if (!method.IsDefined(typeof(InjectAttributeBase), false) || !called.Add(method.GetBaseDefinition()))
                    {
                        continue;
                    }
                    var values = method.GetParameters()
                        .Select(p => ResolveParameter(p, args, context + "." + method.Name))
                        .ToArray();
                    method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, values, null);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Fluent binder returned by Bind: id, concrete type, source and scope of one binding.
    /// </summary>
    public class ConcreteIdBinderGeneric<TContract>
    {
        internal readonly Binding Binding;

        internal ConcreteIdBinderGeneric(Binding binding)
        {
            Binding = binding;
        }

        public ConcreteIdBinderGeneric<TContract> WithId(object id)
        {
            Binding.Id = id;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> To<TConcrete>() where TConcrete : TContract
        {
            Binding.Concrete = typeof(TConcrete);
            return this;
        }

        /// <summary>
        /// One instance per concrete type, shared by every contract bound AsSingle to that type.
        /// </summary>
        public ConcreteIdBinderGeneric<TContract> AsSingle()
        {
            Binding.Single = true;
            return this;
        }

        /// <summary>
        /// A new instance for each injection, as when no scope is given.
        /// </summary>
        public ConcreteIdBinderGeneric<TContract> AsTransient()
        {
            Binding.Single = false;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromInstance(TContract instance)
        {
            Binding.Source = BindSource.Instance;
            Binding.Instance = instance;
            return this;
        }

        /// <summary>
        /// Answers with a live scene component of the concrete type (Object.FindObjectOfType).
        /// </summary>
        public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy()
        {
            Binding.Source = BindSource.ComponentInHierarchy;
            return this;
        }

    }
}
