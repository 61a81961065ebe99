using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.VIP;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// Creates, ticks and removes the cars. Removal is deferred to ProcessDeletedCars because cars
    /// ask for it from inside their own Tick.
    /// </summary>
    public class CarSystem
    {
        /// <summary>
        /// Car looks a decoration scene offers; an empty Visuals keeps the prefab's own mesh.
        /// </summary>
        [Serializable]
        public class Visuals
        {
            public Mesh[] carMeshes = new Mesh[0];
        }

        [Inject(Id = "gameplay")] private GameObjectPool _gameplayPool;
        [Inject] private CarController.Factory _carFactory;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private VIPSystem _vipSystem;

        private readonly Dictionary<int, CarController> _activeCars = new Dictionary<int, CarController>();
        private readonly List<int> _carsToDelete = new List<int>();
        private int _idCounter;

        /// <summary>
        /// Takes a "CarView" from the gameplay pool, dressed with the current scene's car visuals.
        /// </summary>
        public CarController CreateNormalCar()
        {
            var model = new CarModel(_idCounter++);
            var view = _gameplayPool.Provide<CarView>("CarView");
            view.ApplyVisuals(_marketSystem.View.CarVisuals);

            var controller = _carFactory.Create(model, view);
            _activeCars.Add(model.id, controller);
            return controller;
        }

        /// <summary>
        /// VIP cars are built by the VIP system but ticked and removed here like any car; ids are
        /// shared with normal cars.
        /// </summary>
        public CarVIPController CreateVipCar()
        {
            var controller = _vipSystem.CreateCar(_idCounter++);
            _activeCars.Add(controller.Model.id, controller);
            return controller;
        }

        /// <summary>
        /// Moves each car's view, then runs its controller.
        /// </summary>
        public void Tick(float deltaTime)
        {
            foreach (var car in _activeCars.Values)
            {
                car.View.Tick(deltaTime);
                car.Tick(deltaTime);
            }
        }

        /// <summary>
        /// Only queues the id; the car keeps its model until ProcessDeletedCars.
        /// </summary>
        public void DeleteCar(int id)
        {
            if (_activeCars.ContainsKey(id) && !_carsToDelete.Contains(id))
            {
                _carsToDelete.Add(id);
            }
        }

        /// <summary>
        /// A VIP car is first removed from the VIP system, which still reads its passengers, and
        /// then disposed, which returns its view to the pool.
        /// </summary>
        public void ProcessDeletedCars()
        {
            foreach (var id in _carsToDelete)
            {
                if (_activeCars.TryGetValue(id, out var car))
                {
                    if (_vipSystem.IsVIPCar(id))
                    {
                        _vipSystem.RemoveCar(id);
                    }

                    car.Dispose();
                    _activeCars.Remove(id);
                }
            }

            _carsToDelete.Clear();
        }

        public void DeleteAll()
        {
            foreach (var id in _activeCars.Keys)
            {
                DeleteCar(id);
            }

            ProcessDeletedCars();
        }
    }
}
