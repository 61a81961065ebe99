// Stand-in for Zenject (dependency injection): the attributes that mark injected members and parameters.
using System;

namespace Zenject
{
    /// <summary>
    /// Common part of the injection attributes: an optional binding id and whether a missing binding is allowed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method
        | AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public abstract class InjectAttributeBase : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    /// <summary>
    /// Marks a field, property (private setters too), method or constructor to be filled by the container.
    /// </summary>
    public class InjectAttribute : InjectAttributeBase
    {
    }

    /// <summary>
    /// Like [Inject], but a missing binding leaves the member untouched.
    /// </summary>
    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }

    /// <summary>
    /// Raised when a binding is missing, ambiguous or cannot be built.
    /// </summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
