/*
 * Displays the market for its current evolution. RefreshVisuals instantiates an island prefab from
 * Resources, chosen by the evolution's maximum shop count. RefreshDecorations replaces an
 * additively loaded decoration scene and then picks up car visuals and camera bounds from it. Most
 * accessors read from the MarketVisualModel on the instantiated prefab, so Init and then
 * RefreshVisuals must run before them. Waiting positions are random points within the horizontal
 * extent of box colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UnityEngine.SceneManagement;

using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.Model;
using System;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.PremiumResearch;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketView : MonoBehaviour {

        /// <summary>
        /// Holds the clamped shop count of the loaded island prefab; -1 means no prefab has been
        /// loaded yet.
        /// </summary>
        int _lastLevelLoaded = -1;
        /// <summary>
        /// Holds the name of the loaded decoration scene; empty means there is nothing to unload.
        /// </summary>
        string _lastLoadedDecorations = "";

        public MovableStatic CheckoutsContainer;

        [Inject] UISystem _uiSystem;
        [Inject] MarketGameStaticModel _marketGameStaticModel;
        [Inject] PremiumResearchRuntimeModel _premiumResearchRuntimeModel;

        MarketModel _model;
        Transform lastPrefabInstantiated;

        /// <summary>
        /// Taken from the current island prefab. It stays null until RefreshVisuals runs, and many
        /// members dereference it without a check.
        /// </summary>
        MarketVisualModel _currentViewModel;

        [SerializeField] Transform marketPosition;
        [SerializeField] Transform parkingPosition;

        CustomCarVisuals _customCarVisuals;

        public GameObject GeneralManager {
            get { return _currentViewModel.generalManager.gameObject; }
        }

        public Transform VIPSpawnPoint
        {
            get
            {
                return _currentViewModel.vipSpawnPoint;
            }
        }

        public Transform BusBoosterPoint
        {
            get
            {
                return _currentViewModel.busBoosterPoint;
            }
        }

        public Transform[] BusOnFootEntryPath
        {
            get
            {
                return _currentViewModel.busOnFootEntryPath;
            }
        }

        public Transform[] BusOnFootExitPath
        {
            get
            {
                return _currentViewModel.busOnFootExitPath;
            }
        }

        public CarSystem.Visuals CarVisuals
        {
            get
            {
                // When the decoration scene has no CustomCarVisuals, each call returns a new
                // default Visuals.
                if (_customCarVisuals != null)
                {
                    return _customCarVisuals.CarVisuals;
                } else
                {
                    return new CarSystem.Visuals();
                }
            }
        }

        /**
         * Inicialización del componente de la visualización de la tienda 
         */
        public void Init(MarketModel model)
        {
            _model = model;
        }

        public MoneyVanView[] GetMoneyVanViews() {
            return _currentViewModel.vanViews;
        }

        public Transform GetExitTransform() {
            return _currentViewModel.exit;
        }

        public Vector3 GetRandomWaitingPosition()
        {
            // Falls back to this object's own position when there is no view model or no zone.
            BoxCollider waitingZone = _currentViewModel != null ? GetRandomWaitingZone() : null;
            if (_currentViewModel == null || waitingZone == null)
            {
                return transform.position;
            }

            // The collider's center and size are read as local values and added to the world
            // position, so the zone's rotation and scale are not applied. Y stays at the center
            // height.
            Vector3 waitZoneCenter = waitingZone.transform.position + waitingZone.center;
            // The offset is uniform within half the box size. For example, a size.x of 4 gives an
            // x offset between -2 and 2.
            waitZoneCenter.x += UnityEngine.Random.Range(-waitingZone.size.x / 2f, waitingZone.size.x / 2f);
            waitZoneCenter.z += UnityEngine.Random.Range(-waitingZone.size.z / 2f, waitingZone.size.z / 2f);

            return waitZoneCenter;
        }

        private BoxCollider GetRandomWaitingZone()
        {
            BoxCollider result = _currentViewModel.waitZone;

            // A non-empty waitingZones array takes precedence over the single waitZone.
            if (_currentViewModel.waitingZones != null && _currentViewModel.waitingZones.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so every index from 0 to
                // Length-1 can be picked.
                int randomIndex = UnityEngine.Random.Range(0, _currentViewModel.waitingZones.Length);
                result = _currentViewModel.waitingZones[randomIndex];
            }

            return result;
        }

        public Vector3 GetRandomCheckoutWaitingPosition()
        {
            // Requires a loaded view model with checkoutWaitZone assigned.
            BoxCollider waitingZone = _currentViewModel.checkoutWaitZone;

            Vector3 waitZoneCenter = waitingZone.transform.position + waitingZone.center;
            waitZoneCenter.x += UnityEngine.Random.Range(-waitingZone.size.x / 2f, waitingZone.size.x / 2f);
            waitZoneCenter.z += UnityEngine.Random.Range(-waitingZone.size.z / 2f, waitingZone.size.z / 2f);

            return waitZoneCenter;
        }

        public Transform GetTransformFor(string zone)
        {
            // PARKING comes from the serialized field rather than from the view model, so it
            // resolves even before RefreshVisuals.
            if(zone == "PARKING") {
                return parkingPosition;

            } else if(_currentViewModel.zone2Transform.ContainsKey(zone) && _currentViewModel.zone2Transform[zone] != null) {
                return _currentViewModel.zone2Transform[zone];

            } else {
                return null;
            }
        }

        public bool RefreshVisuals()
        {
            int evolutionMaxShops = _marketGameStaticModel.GetMaxShopCount(_model.evolution);
            // A shop count of zero or less is clamped to 1. For example, 0 loads "island_1" and 3
            // loads "island_3".
            int evolutionMaxShopsFixed = evolutionMaxShops > 0 ? evolutionMaxShops : 1;
            // The prefab is rebuilt only when the clamped count changes. The method returns true
            // when a new prefab was instantiated and false otherwise.
            if (_lastLevelLoaded == -1 || _lastLevelLoaded != evolutionMaxShopsFixed)
            {
                if (lastPrefabInstantiated != null)
                {
                    // Destroy is deferred to the end of the frame, so the old island is
                    // deactivated first to hide it at once.
                    lastPrefabInstantiated.gameObject.SetActive(false);
                    Destroy(lastPrefabInstantiated.gameObject);
                }

                lastPrefabInstantiated = Instantiate(Resources.Load<Transform>("ThemePark/island/island_" + evolutionMaxShopsFixed));

                lastPrefabInstantiated.transform.position = marketPosition.position;
                lastPrefabInstantiated.transform.rotation = marketPosition.rotation;
                _currentViewModel = lastPrefabInstantiated.GetComponent<MarketVisualModel>();

                // The count is recorded even when the prefab lacks a MarketVisualModel, so a
                // broken prefab is not reloaded until the count changes.
                _lastLevelLoaded = evolutionMaxShopsFixed;

                if (_currentViewModel == null)
                {
                    // The log reports shopsBuilded, not the clamped count used to pick the prefab.
                    Debug.LogError("Invalid MarketVisualModel in market level " + _model.shopsBuilded);
                }
                else
                {
                    _currentViewModel.Init();
                }

                return ( true );
            }

            return ( false );
        }

        //Recuerda llamar a RefreshDecorations ANTES de RefreshEntrance.
        public void RefreshEntrance() {
            _currentViewModel.RefreshEntrance(_premiumResearchRuntimeModel.qualitySeal);
		}

		public int GetMaxCashiers() {
            return _currentViewModel.GetMaxCashiers();
        }

        internal Transform[] GetVIPGemsPathPoints() {
            return _currentViewModel.pointsVIPGems;
        }

        internal Transform[] GetVIPMoneyPathPoints()
        {
            return _currentViewModel.pointsVIPShops;
        }

        public IEnumerator RefreshDecorations(System.Action onCompleted)
        {
            if (!string.IsNullOrEmpty(_lastLoadedDecorations))
            {
                // Waits until the previous decoration scene has unloaded before the new one loads.
                yield return SceneManager.UnloadSceneAsync(_lastLoadedDecorations);
            }

            //Las decoraciones tienen lo mismo que los niveles de evolución
            string sceneToBeLoaded = _marketGameStaticModel.GetMarketEvolutionFor(_model.evolution).scene;
            // The name is stored before the load finishes, so the next call unloads this scene.
            _lastLoadedDecorations = sceneToBeLoaded;

            yield return SceneManager.LoadSceneAsync(sceneToBeLoaded, LoadSceneMode.Additive);

            RenderSettings.ambientLight = new Color(0.85f, 0.85f, 0.85f);

            // FindObjectOfType searches every loaded scene, so this picks up the first
            // CustomCarVisuals found, or null if none exists.
            _customCarVisuals = FindObjectOfType<CustomCarVisuals>();

            // The camera bounds are found by object name. A missing bound is cleared to null so
            // that no transform from the unloaded scene is kept.
            GameObject cameraBound1 = GameObject.Find("cameraBound1");
            GameObject cameraBound2 = GameObject.Find("cameraBound2");

            if (cameraBound1 != null)
            {
                _uiSystem.WorldCameraMovement.priorityBound1 = cameraBound1.transform;
            }
            else
            {
                _uiSystem.WorldCameraMovement.priorityBound1 = null;

            }
            if (cameraBound2 != null)
            {
                _uiSystem.WorldCameraMovement.priorityBound2 = cameraBound2.transform;
            }
            else
            {
                _uiSystem.WorldCameraMovement.priorityBound2 = null;
            }

            if (onCompleted != null)
            {
                // Runs only after the new scene has loaded and the car visuals and camera bounds
                // are set.
                onCompleted();
            }
        }

        public void ShowManagerInOffice()
        {
            // Unlike the notification methods, this assumes a loaded view model with a
            // generalManager.
            _currentViewModel.generalManager.gameObject.SetActive(true);
        }

        public void HideManagerInOffice()
        {
            _currentViewModel.generalManager.gameObject.SetActive(false);
        }

        public void ShowManagerNotification()
        {
            // Without a view model this returns silently; a missing notification is logged and
            // ignored.
            if (_currentViewModel == null) return;
            if (_currentViewModel.managerNotification == null)
            {
                Debug.LogError("Current market view does not have a Manager Notification assigned. Notification operation ignored.");
                return;
            }

            _currentViewModel.managerNotification.Show();
        }

        public void HideManagerNotification()
        {
            if (_currentViewModel == null) return;
            if (_currentViewModel.managerNotification == null)
            {
                Debug.LogError("Current market view does not have a Manager Notification assigned. Notification operation ignored.");
                return;
            }

            _currentViewModel.managerNotification.Hide();
        }
    }
}
