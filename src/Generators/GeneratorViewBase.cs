/*
 * Builds and maintains the 3D visual of one generator. It loads a prefab named by the model from
 * Resources, places it at a given transform, and answers position queries for employees,
 * customers, cabin seats, queues and progress widgets from the prefab's GeneratorVisualModel. Init
 * must run first, because RefreshVisuals and most queries read _model. RefreshVisuals is the
 * central step: it swaps the prefab when the name changes, then re-syncs employee visibility, the
 * manager, the active queue and the per-employee cabin capacities, and for built shops it reports
 * the total seat count to the market system. Cabin and progress-anchor lookups are cached per
 * employee index and are dropped whenever the prefab is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Generators
{
    public class GeneratorViewBase : MonoBehaviour
    {
        [Inject] private PremiumResearchRuntimeModel _premiumResearchRuntimeModel;
        [Inject] private MarketSystem _marketSystem;
        /// <summary>
        /// Name of the prefab now shown; RefreshVisuals compares against it to decide whether to
        /// rebuild.
        /// </summary>
        private string lastNameVisual = "";
        
        public GameObject VisualElement => _currentVisual.gameObject;

        protected GeneratorModel _model;
        protected GeneratorVisualModel _visualModel;
        private GameObject _currentVisual;
        /// <summary>
        /// Transform whose position and rotation are copied onto the visual on every refresh.
        /// </summary>
        private Transform lastKnownPosition;

        public const int MAX_CABINS = 32;

        /// <summary>
        /// Caches keyed by employee index. Both are recreated when a new prefab loads, because
        /// their entries point into the old one.
        /// </summary>
        private Dictionary<int, EmployeeCabin> cabinsDictionary = new Dictionary<int, EmployeeCabin>();
        private Dictionary<int, Transform> progressWidgetDictionary = new Dictionary<int, Transform>();
        /// <summary>
        /// Seat count per employee cabin, 1 when the employee has no cabin; the array is sized by
        /// MAX_CABINS, so employee indices must stay below 32.
        /// </summary>
        private int[] _cabinCapacity = new int[MAX_CABINS];
        

        public virtual void Init(GeneratorModel model)
        {
            // The model is stored before the refresh because RefreshVisuals reads it at once.
            _model = model;

            ResetCabinsCapacity();
            RefreshVisuals();
        }

        public void SetPosition(Transform newPosition, bool refresh = false)
        {
            // A reference to the transform is kept, so later refreshes follow it if it moves.
            lastKnownPosition = newPosition;
            RefreshVisuals();
        }

        /// <summary>
        /// Obtain the position of the customers when you'll deliver the products.
        /// </summary>
        /// <param name="attendingEmployee"> the seller index. </param>
        /// <returns> return the position the customer must go. </returns>
        public Vector3 GetCostumerPosition(int attendingEmployee)
        {
            // With no loaded visual the placement transform is the fallback, which needs
            // SetPosition to have run.
            if (_visualModel == null)
            {
                return lastKnownPosition.position;
            }

            // Sellers share customer points in turn: with 3 points, employee 4 uses point 4 % 3 =
            // 1.
            var employeeModulo = attendingEmployee % _visualModel.pointCustomer.Length;
            return _visualModel.pointCustomer[employeeModulo].position;
        }
        
        public Transform GetCostumerSeat(int attendingEmployee, int index)
        {
            // Cabins are looked up on demand and cached. Employees without an EmployeeCabin
            // component are never cached, so they are looked up again on every call.
            if(!cabinsDictionary.ContainsKey(attendingEmployee))
            {
                var emp = _visualModel.employees[attendingEmployee];
                if(emp != null && emp.GetComponent<EmployeeCabin>() != null)
                {
                    cabinsDictionary.Add(attendingEmployee, emp.GetComponent<EmployeeCabin>());
                }
            }

            if(cabinsDictionary.ContainsKey(attendingEmployee))
            {
                // The seat index selects both the object to activate and the returned seat
                // transform, so it must be below the cabin's seat count.
                cabinsDictionary[attendingEmployee].ActivateObject(index);
                return cabinsDictionary[attendingEmployee].seats[index];
            }
            else
            {
                // Employees without a cabin seat customers at the employee's own transform and
                // ignore index.
                return _visualModel.employees[attendingEmployee].transform;    
            }
        }
        
        public void UnactivateObjects(int attendingEmployee)
        {
            // This fills the cache the same way as GetCostumerSeat, so either method may create
            // the entry first.
            if(!cabinsDictionary.ContainsKey(attendingEmployee))
            {
                var emp = _visualModel.employees[attendingEmployee];
                if(emp != null && emp.GetComponent<EmployeeCabin>() != null)
                {
                    cabinsDictionary.Add(attendingEmployee, emp.GetComponent<EmployeeCabin>());
                }
            }

            if(cabinsDictionary.ContainsKey(attendingEmployee))
            {
            cabinsDictionary[attendingEmployee].UnactivateObjects();
            }
        }

        public Vector3 GetEmployeePosition(int employeeIndex) 
        {
            if(_visualModel == null) 
            {
                // Returns zero instead of failing when no prefab is loaded.
                return Vector3.zero;
            }
            return _visualModel.employees[employeeIndex].position;
        }

        public GameObject GetEmployeeGameObject(int employeeIndex) 
        {
            // Unlike GetEmployeePosition, this checks the index bound and a missing transform and
            // returns null in those cases.
            if(_visualModel == null || employeeIndex >= _visualModel.employees.Length) 
            {
                return null;
            }
            var employeeTransform = _visualModel.employees[employeeIndex];

            if(employeeTransform != null) 
            {
                return employeeTransform.gameObject;
            }
            return null;
        }

        private void ResetCabinsCapacity()
        {
            // Every slot starts at one seat, the value reported for employees without a cabin.
            for (int i = 0; i < MAX_CABINS; i++)
            {
                _cabinCapacity[i] = 1;
            }
        }

        private void RefreshCabinCapacity()
        {
            ResetCabinsCapacity();
            
            if (_visualModel != null)
            {
                for (int i = 0; i < MAX_CABINS; i++)
                {
                    // The scan runs in index order and stops at the end of the employee list or at
                    // the first employee without a cabin, so later cabins keep capacity 1.
                    // Example: cabins with 2 seats at employees 0 to 2 and none at 3 give
                    // capacities 2, 2, 2, 1, 1 and so on.
                    if (_visualModel.employees.Length <= i) break;
                    
                    EmployeeCabin cabin = _visualModel.employees[i].GetComponent<EmployeeCabin>();
                    if (cabin != null)
                    {
                        // Overwriting the entry keeps the cache pointing at the current prefab's
                        // cabin.
                        if (cabinsDictionary.ContainsKey(i))
                        {
                            cabinsDictionary[i] = cabin;
                        }
                        else
                        {
                            cabinsDictionary.Add(i, cabin);
                        }
                        
                        _cabinCapacity[i] = cabin.seats.Length;
                    }
                    else break;
                }
            }
        }

        public int GetCabinCapacity(int employeeIndex)
        {
            // No bound check: employeeIndex must be below MAX_CABINS.
            return _cabinCapacity[employeeIndex];
        }

        public float GetAmusementAnimationDuration()
        {
            // A default of one second is used before any visual exists.
            if (_visualModel == null)
            {
                return 1f;
            }
            
            if(_visualModel.amusementAnimations.Count > 0) 
            {
                // The duration is the first clip's length times the turn count, divided by the
                // model's animation speed: a 4 s clip, 3 turns and speed 2 give 4 * 3 / 2 = 6 s.
                // Without clips, each turn is taken as 10 s.
                return _visualModel.amusementAnimations[0].clip.length * _visualModel.turnsAmount / _model.GetAnimationSpeed();
            }
            return 10f * _visualModel.turnsAmount / _model.GetAnimationSpeed();
        }

        public void PlayAmusementAnimations(float duration) 
        {
            for (int i = 0; i < _visualModel.amusementAnimations.Count; i++)
            {
                var animationName = _visualModel.amusementAnimations[i].clip.name;
                
                // The animation state is looked up by the clip's name. The speed set here is the
                // same one that divides the duration above.
                _visualModel.amusementAnimations[i][animationName].speed = _model.GetAnimationSpeed();
                _visualModel.amusementAnimations[i].Play();
            }

            // Started by method name so StopAllAnimations can stop it by that name; Unity's
            // StopCoroutine(string) only stops coroutines that were started with a string.
            StartCoroutine(nameof(WaitAndStopAnimations), duration);
        }

        public Vector3 GetLeaveCabinPosition()
        {
            GeneratorQueueVisualModel queue = GetCurrentQueue();

            // The active queue's own exit point comes first, then the visual's, then the visual's
            // root position.
            if(queue != null && queue.leaveCabinPosition)
            {
                return queue.leaveCabinPosition.position;
            }

            if(_visualModel.leaveCabinPosition != null)
            {
                return _visualModel.leaveCabinPosition.position;
            }
            
            return _visualModel.transform.position;
        }

        public void StopAllAnimations() 
        {
            // Cancels any pending timed stop from PlayAmusementAnimations before rewinding.
            StopCoroutine(nameof(WaitAndStopAnimations));

            if (_visualModel != null)
            {
                // Stopping before starting keeps a single rewind sequence running.
                StopCoroutine(nameof(StopAndRewindAnimations));
                StartCoroutine(nameof(StopAndRewindAnimations));
            }
        }
        
        private IEnumerator StopAndRewindAnimations() {
            // Stop
            for (int i = 0; i < _visualModel.amusementAnimations.Count; i++) 
            {
                _visualModel.amusementAnimations[i].Stop();
            }
            // Yielding between the stop, play and stop passes spreads them over separate frames.
            yield return null;
            
            // Play
            for (int i = 0; i < _visualModel.amusementAnimations.Count; i++) 
            {
                _visualModel.amusementAnimations[i].Play();
            }
            yield return null;

            // Stop
            for (int i = 0; i < _visualModel.amusementAnimations.Count; i++) 
            {
                _visualModel.amusementAnimations[i].Stop();
            }
        }

        private IEnumerator WaitAndStopAnimations(float duration) 
        {
            // Waits for the caller's duration, then stops every amusement animation.
            yield return new WaitForSeconds(duration);
            
            for (int i = 0; i < _visualModel.amusementAnimations.Count; i++) 
            {
                _visualModel.amusementAnimations[i].Stop();
            }
        }

        public virtual void DeleteLastVisual()
        {
            // Does nothing when no visual is loaded. Otherwise it clears every reference into the
            // old prefab, and the cleared name makes the next RefreshVisuals treat the prefab name
            // as changed and load it again.
            if(_currentVisual != null)
            {
                DestroyVisual(_currentVisual);
                _visualModel = null;
                _currentVisual = null;
                lastKnownPosition = null;
                lastNameVisual = "";
            }
        }

        public bool RefreshVisuals(bool changeVisuals = true, Action beforeRefreshVisuals = null)
        {
            // A shop locked by evolution keeps its current visual and returns false without
            // touching anything else.
            if(_model.isShop) 
            {
                bool isLocked = _marketSystem.IsShopLockedByEvolution(_model);
                if(isLocked) 
                {
                    return false;
                }
            }
            var nameVisual = GetVisualPrefab();

            // When changeVisuals is false, a changed name is still reported as true, but the
            // prefab is not replaced.
            bool isDifferent = lastNameVisual != nameVisual;
            if(isDifferent && changeVisuals)
            {
                // Runs before anything is torn down, so the callback can still see the old visual.
                beforeRefreshVisuals?.Invoke();
                
                cabinsDictionary = new Dictionary<int, EmployeeCabin>();
                progressWidgetDictionary = new Dictionary<int, Transform>();
                if(_currentVisual != null)
                {
                    // The old visual is deactivated first so it vanishes this frame; Destroy only
                    // takes effect later in the frame.
                    _currentVisual.gameObject.SetActive(false);
                    DestroyVisual(_currentVisual);
                }

                // The prefab is looked up in the ThemePark folder of Resources, using the name
                // from GetVisualPrefab.
                var prefab = Resources.Load<GameObject>("ThemePark/" + nameVisual);

                if(prefab == null)
                {
                    Debug.LogError("No prefab with name " + nameVisual + " found in resources.");
                    // When the prefab is missing, the old visual is already destroyed and
                    // lastNameVisual is unchanged, so the next refresh tries the load again.
                    return false;
                }
                
                _currentVisual = Instantiate(prefab);
                _currentVisual.transform.SetParent(transform);
                lastNameVisual = nameVisual;

                _visualModel = _currentVisual.GetComponent<GeneratorVisualModel>();
                
                if(_visualModel != null && _visualModel.indexLabel != null && _model.isCheckout)
                {
                    // The checkout number is the first run of digits in its id, shown with group
                    // separators: digits 1234 display as 1,234 in a culture that uses commas.
                    var id = Regex.Match(_model.id, @"\d+").Value;
                    _visualModel.indexLabel.text = int.Parse(id).ToString("N0");
                }
                
                if(_visualModel != null && _visualModel.staticMaster != null)
                {
                    // Combines the static children under staticMaster for static batching, once
                    // per new visual.
                    StaticBatchingUtility.Combine(_visualModel.staticMaster.gameObject);
                }

                // Makes an already active boost show on the newly loaded visual.
                if(_model.IsBoosted) StartBoost();
            }

            if(lastKnownPosition != null)
            {
                // Placement is reapplied on every refresh, not only after a rebuild, so moves of
                // the stored transform are picked up.
                _currentVisual.transform.position = lastKnownPosition.position;
                _currentVisual.transform.rotation = lastKnownPosition.rotation;
            }

            // The hook and the forced employee reset run only after a rebuild. The capacity
            // refresh that follows reads the new prefab's cabins.
            if(isDifferent && changeVisuals) OnAfterVisualRefresh(_currentVisual.transform);
            RefreshEmployees(isDifferent && changeVisuals);
            RefreshManager();
            RefreshQueue();
            RefreshCabinCapacity();

            if(_model.isShop && _model.IsBuilt) 
            {
                // Adds up seats over the hired employees: three employees with capacities 2, 2 and
                // 1 report 5.
                int totalCabins = 0;
                
                for(int i = 0; i < _model.TotalEmployees; i++)
                {
                    totalCabins += GetCabinCapacity(i);    
                }
                
                _marketSystem.SetStatistic(QuestConstants.GetBuildCabinStatistic(_model.templateId), totalCabins);
            }

            // True means the prefab name changed since the last load, even when changeVisuals kept
            // the old prefab.
            return isDifferent;
        }

        private void RefreshManager()
        {
            if(_model.isShop && _visualModel != null && _visualModel.manager != null)
            {
                double multiplier = _premiumResearchRuntimeModel.GetEarningsMultiplier(_model.id);
                // The manager is shown whenever premium research changes this generator's
                // earnings, that is, for any multiplier other than exactly 1.
                if(multiplier != 1d)
                {
                    _visualModel.manager.gameObject.SetActive(true);
                }
                else
                {
                    _visualModel.manager.gameObject.SetActive(false);   
                }
            }
        }

        /// <summary>
        /// Refresh the employee's view based on the generator's view model.
        /// Hide or activate the sellers depending on the amount of employees, and refresh the model related to the seller
        /// based on the level of the generator.
        /// </summary>
        private void RefreshEmployees(bool forzeRefresh = false)
        {
            if(_visualModel != null && _visualModel.employees != null && _visualModel.employees.Length != 0)
            {
                for(int i = 0; i < _visualModel.employees.Length; i++)
                {
                    // Example: with 4 employee slots and TotalEmployees 2, slots 0 and 1 are shown
                    // and slots 2 and 3 are hidden.
                    if(i < _model.TotalEmployees)
                    {
                        _visualModel.employees[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _visualModel.employees[i].gameObject.SetActive(false);
                        
                        // Skipped on a forced refresh because the branch below clears every slot
                        // anyway, hidden ones included.
                        if(!forzeRefresh)
                        {
                            UnactivateObjects(i);
                        }
                    }

                    if(forzeRefresh)
                    {
                        // A freshly loaded prefab clears the seat objects of every employee,
                        // active or not.
                        UnactivateObjects(i);
                    }
                }
            }
        }

        private void RefreshQueue()
        {
            if(_visualModel != null && _visualModel.queues != null && _visualModel.queues.Length != 0)
            {
                foreach (var queue in _visualModel.queues)
                {
                    queue.gameObject.SetActive(false);
                }

                var queueIndex = _model.currentQueueIndexPrefab;
                // An out-of-range index is clamped: index 5 with 3 queues shows queue 2, and a
                // negative index shows queue 0.
                queueIndex = Mathf.Clamp(queueIndex, 0, _visualModel.queues.Length-1);
                _visualModel.queues[queueIndex].gameObject.SetActive(true);
            }
        }


        /// <summary>
        /// People parented inside the visual are moved back to their own parents first, so
        /// destroying it does not take them with it; the visual may already be deactivated.
        /// </summary>
        private void DestroyVisual(GameObject visual)
        {
            var men = visual.GetComponentsInChildren<Man>(true);
            if(men.Length > 0)
            {
                foreach(var man in men)
                {
                    man.ResetToParent();
                }
            }

            Destroy(visual.gameObject);
        }

        public GeneratorQueueVisualModel GetCurrentQueue()
        {
            // Null when the visual has no queues; otherwise the same clamped index that
            // RefreshQueue activates.
            GeneratorQueueVisualModel queue = null;
            if(_visualModel != null && _visualModel.queues != null && _visualModel.queues.Length != 0)
            {
                var queueIndex = _model.currentQueueIndexPrefab;
                queueIndex = Mathf.Clamp(queueIndex, 0, _visualModel.queues.Length-1);
                queue = _visualModel.queues[queueIndex];
            }
            return queue;    
        }

        /// <summary>
        /// Hook for subclasses, called with the new visual's transform after it is placed.
        /// </summary>
        protected virtual void OnAfterVisualRefresh(Transform prefab) {   
            
        }

        protected virtual string GetVisualPrefab()
        {
            // Subclasses can override this to pick another prefab name; the base uses the model's
            // current level prefab.
            return _model.currentLevelPrefab;
        }

        public virtual void Reset()
        {
            // Resetting removes the loaded visual along with its stored placement.
            DeleteLastVisual();
        }

        public virtual void StartBoost() 
        {
            // Without a visual or particles the boost does nothing. RefreshVisuals calls
            // StartBoost again for a boosted model after loading a new prefab.
            if (_visualModel == null || _visualModel.boostParticles == null)
            {
                return;
            }
            _visualModel.boostParticles.Play();
        }

        public virtual void FinishBoost() 
        {
            if (_visualModel == null || _visualModel.boostParticles == null)
            {
                return;
            }
            _visualModel.boostParticles.Stop();
        }

        public Vector3? GetProgressWidgetPosition()
        {
            // Returns the generator-wide anchor, or null when the prefab defines none; a visual
            // must be loaded.
            if(_visualModel.progressWidgetPosition != null)
            {
                return _visualModel.progressWidgetPosition.position;
            }
            return null;
        }

        public Vector3? GetProgressWidgetPositionForEmployee(int index){
            if(!progressWidgetDictionary.ContainsKey(index))
            {
                // Transform.Find with a plain name searches only the employee's direct children.
                var newEmployeeProgressWidgetPosition = _visualModel.employees[index].Find("ProgressWidgetPosition");
                if(newEmployeeProgressWidgetPosition != null){
                    progressWidgetDictionary.Add(index, newEmployeeProgressWidgetPosition);
                }
            } else if(progressWidgetDictionary[index] == null)
            {
                var newEmployeeProgressWidgetPosition = _visualModel.employees[index].Find("ProgressWidgetPosition");
                if(newEmployeeProgressWidgetPosition != null){
                    progressWidgetDictionary[index] = newEmployeeProgressWidgetPosition;
                }
            }

            if(progressWidgetDictionary.TryGetValue(index, out var employeeWidgetPosition) && employeeWidgetPosition != null){
                return employeeWidgetPosition.position;
            } else if(_visualModel.progressWidgetPosition != null)
            {
                return _visualModel.progressWidgetPosition.position;
            }

            return null;

        }

        public GeneratorModel GetModel()
        {
            return _model;
        }


    }

}
