// Stand-in for Zenject (dependency injection): installers that add bindings to a container.
using System;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// A scene component that adds bindings. The container is injected into it
    /// (container.Inject(installer)) before InstallBindings is called.
    /// </summary>
    public class MonoInstaller : MonoBehaviour
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void InstallBindings()
        {
            throw new NotImplementedException();
        }
    }
}
