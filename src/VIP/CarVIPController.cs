/*
 * Controls a VIP car. The constructor forces the model's VIP flag, and the parking-state step is
 * overridden to do nothing. The reward properties add up values over the people inside. The click
 * handler passes several guards, then opens the VIP video popup once per car, offering gems when
 * any passenger holds a positive gem reward and the summed money multiplier otherwise.
 */
using System;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.UI;
using zaltanix.input;
using Zaltanix.IdleMarket.UI.Popups;
using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;
using Vector3 = UnityEngine.Vector3;

namespace Zaltanix.IdleMarket.VIP
{
    public class CarVIPController : CarController
    {
        /// <summary>
        /// Zenject factory that builds the controller from a car model and a VIP view.
        /// </summary>
        public class Factory : Factory<CarModel, CarVIPView, CarVIPController>
        {
        }

        [Inject] protected UISystem UISystem { get; private set; }
        [Inject] protected VIPSystem VIPSystem { get; private set; }

        [Inject] protected FilteredInputModule Input { get; private set; }

        public CarVIPController(CarModel model, CarVIPView view) : base(model, view)
        {
            CarVIPView = view;

            if (!model.isVIP)
            {
                model.isVIP = true;
            }
        }

        public CarVIPView CarVIPView    { get; private set; }

        public Vector3 WorldVisualPoint => CarVIPView.transform.position;
        /// <summary>
        /// Set on the first accepted click and never cleared in this class, so the popup opens only
        /// once per controller.
        /// </summary>
        public bool    HasBeenClicked   { get; private set; } = false;

        public bool HasWatchedVideo = false;


        /// <summary>
        /// True only if some passenger has a Gems reward with rewardVIPGems above zero; a Gems
        /// passenger with 0 does not count.
        /// </summary>
        public bool HasGemsAsReward
        {
            get
            {
                foreach (var personController in Model.peopleInside)
                {
                    if (personController.GetModel().reward == PeopleModel.RewardType.Gems &&
                        personController.GetModel().rewardVIPGems > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Adds rewardVIPGems over all Gems passengers, so passengers with 5 and 3 give 8; any
        /// other reward type adds nothing.
        /// </summary>
        public int GemsRewardAmount
        {
            get
            {
                var rewardAmount = 0;

                foreach (var personController in Model.peopleInside)
                {
                    var model = personController.GetModel();

                    if (model.reward == PeopleModel.RewardType.Gems)
                    {
                        rewardAmount += model.rewardVIPGems;
                    }
                }

                return rewardAmount;
            }
        }

        /// <summary>
        /// Adds the multipliers of Money and MoneyFromMissingGems passengers, so 1.5 and 2 give
        /// 3.5; with no such passenger the result is 0.
        /// </summary>
        public float MoneyRewardMultiplier
        {
            get
            {
                var rewardCoef = 0f;

                foreach (var personController in Model.peopleInside)
                {
                    var model = personController.GetModel();

                    if (model.reward == PeopleModel.RewardType.Money ||
                        model.reward == PeopleModel.RewardType.MoneyFromMissingGems)
                    {
                        rewardCoef += model.rewardVIPMoneyMultiplier;
                    }
                }

                return rewardCoef;
            }
        }

        /// <summary>
        /// Overridden to do nothing, which keeps the base class's parking step from running for VIP
        /// cars.
        /// </summary>
        protected override void StateGoingToParking()
        {
            // DO NOTHING
        }

        [Obsolete("VIP car no longer spawns a VIP client. Stability is not assured.")]
        public void SpawnVIPClients()
        {
            foreach (var personController in Model.peopleInside)
            {
                var concreteController = personController as PeopleVIPController;
                if (concreteController != null)
                {
                    concreteController.EnablePerson(CarModel.NO_PARKING_SLOT_INDEX, this);
                    concreteController.SpawnClient();
                }
            }
        }

        public void RemovePeopleInside()
        {
            // Each non-null passenger is removed from VIPSystem by its model id.
            foreach (var personController in Model.peopleInside)
            {
                if (personController != null)
                {
                    VIPSystem.RemovePerson(personController.GetModel().id);
                }
            }
        }

        private void EnterWaitPersonState()
        {
            Status = eStatus.WAITING_TO_RETURN_PEOPLE;
        }

        protected override void OnClickedEvent(CarView clickedCarView)
        {

            // Guards run in order: parking finished, not clicked before, pointer not over UI, then
            // the input filter.
            if (!View.IsParkingFinished())
            {
                return;
            }
            
            if (HasBeenClicked)
            {
                return;
            }

            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            // When the input filter is on, only the car whose object name matches clickableObject
            // accepts the click.
            if (Input.isFilterEnabled && Input.clickableObject != clickedCarView.name)
            {
                return;
            }

            HasBeenClicked = true;
            CarVIPView.HideGlow();
            WatchVIPVideoPopup watchVideoPopup = UISystem.Popups.ShowWatchVIPVideoPopup();
            // Gems take precedence: money is offered only when HasGemsAsReward is false.
            if (HasGemsAsReward)
            {
                watchVideoPopup.RewardGems(GemsRewardAmount);
            }
            else
            {
                watchVideoPopup.RewardMoney(MoneyRewardMultiplier);
            }
        }
    }
}
