// Stand-in for Zenject (dependency injection): factories that build their product through the container.
using System;

namespace Zenject
{
    /// <summary>
    /// Builds a TValue from two arguments, matched by type to its constructor parameters or [Inject]
    /// members; everything else comes from the bindings.
    /// </summary>
    public class Factory<TParam1, TParam2, TValue>
    {
        [Inject] private DiContainer _container;

        public virtual TValue Create(TParam1 param1, TParam2 param2)
        {
            return (TValue)_container.InstantiateExplicit(typeof(TValue),
                new[] { typeof(TParam1), typeof(TParam2) }, new object[] { param1, param2 });
        }
    }
}
