/*
 * Drives a pooled VIP helicopter scene object. VIPSystem takes it from the pool, calls Initialize,
 * adds passengers and then calls EnterParking. When the Animator's FinishReporter behaviours
 * report the end of the fly-in, the stored callback shows the glow. One click while no popup is
 * open hides the glow and opens the watch-video popup, with a gems or money reward summed over the
 * passengers. ExitParking switches the animator to fly out and runs its callback ten seconds later
 * through a coroutine; VIPSystem uses that callback to return the helicopter to the pool.
 */
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.Utils.Animations;
using Zaltanix.IdleMarket.Utils.Animations.StateMachineBehaviours;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.VIP
{
    public class VIPHelicopter : MonoBehaviour, IAnimationFinishListener
    {  
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private ClickDetector _clickDetector;

        [SerializeField]
        private ParticleSystem _glowParticles;

        [Inject]
        private UISystem _uiSystem;

        /// <summary>
        /// Set by PlayFlyInAnimation, then run once and cleared by OnAnimationFinished. A later
        /// finish report with no new fly-in does nothing.
        /// </summary>
        private Action onAnimationFinishAction;

        [HideInInspector]
        public List<PeopleVIPController> passengers;

        /// <summary>
        /// Reward effects start from the click detector's position when one is assigned, otherwise
        /// from the helicopter's root.
        /// </summary>
        public Vector3 WorldVisualPoint
        {
            get
            {
                if (_clickDetector != null)
                    return _clickDetector.transform.position;

                return transform.position;
            }
        }

        /// <summary>
        /// True only if some passenger has a Gems reward with a positive amount. A Gems passenger
        /// whose amount is zero doesn't count.
        /// </summary>
        public bool HasGemsAsReward
        {
            get
            {
                foreach (PeopleVIPController passenger in passengers)
                {
                    PeopleModel peopleModel = passenger.GetModel();

                    if (peopleModel.reward == PeopleModel.RewardType.Gems && peopleModel.rewardVIPGems > 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Sums rewardVIPGems over Gems passengers only. For example, passengers with Gems 5 and
        /// Money 2.5 give 5.
        /// </summary>
        public int GemsRewardAmount
        {
            get
            {
                int gems = 0;
                foreach (PeopleVIPController passenger in passengers)
                {
                    PeopleModel peopleModel = passenger.GetModel();

                    if (peopleModel.reward == PeopleModel.RewardType.Gems)
                        gems += peopleModel.rewardVIPGems;
                }

                return gems;
            }
        }

        /// <summary>
        /// Adds the multipliers of Money and MoneyFromMissingGems passengers, so a passenger
        /// switched to money because no gems arrived still pays. For example, 2.5 plus 1.5 gives
        /// 4.0; with no such passenger the result is 0.
        /// </summary>
        public float MoneyRewardMultiplier
        {
            get
            {
                float multiplier = 0;
                foreach (PeopleVIPController passenger in passengers)
                {
                    PeopleModel peopleModel = passenger.GetModel();

                    if (peopleModel.reward == PeopleModel.RewardType.Money || peopleModel.reward == PeopleModel.RewardType.MoneyFromMissingGems)
                        multiplier += peopleModel.rewardVIPMoneyMultiplier;
                }

                return multiplier;
            }
        }

        /// <summary>
        /// Blocks a second reward popup from repeated clicks. Only Initialize clears it.
        /// </summary>
        private bool _hasBeenClicked;

        public void Initialize()
        {
            _hasBeenClicked = false;
            passengers = new List<PeopleVIPController>();

            // Registers this object as listener on each FinishReporter behaviour in the animator,
            // which is how OnAnimationFinished gets called.
            FinishReporter[] finishReporters = _animator.GetBehaviours<FinishReporter>();
            for (int i = 0; i < finishReporters.Length; i++)
            {
                finishReporters[i].listener = this;
            }

            // Clearing first keeps a reused pooled helicopter from calling OnClicked more than
            // once per click.
            _clickDetector.OnClicked.RemoveAllListeners();
            _clickDetector.OnClicked.AddListener(OnClicked);

            HideGlow();
        }

        public void AddPassenger(PeopleVIPController passengerController)
        {
            passengers.Add(passengerController);
        }

        public void ShowGlow()
        {
            _glowParticles.Play();
        }

        public void HideGlow()
        {
            _glowParticles.Stop();
        }

        public void EnterParking(Action onFinished = null)
        {
            PlayFlyInAnimation(onFinished);
        }

        public void ExitParking(Action onFinished = null)
        {
            PlayFlyOutAnimation(onFinished);
        }

        public void ForcePark()
        {
            FinishCurrentAnimation();
        }

        void PlayFlyInAnimation(Action onFinished = null)
        {
            // Clearing goout selects the fly-in path. Its callback waits for the animator's finish
            // report rather than a timer.
            _animator.SetBool("goout", false);

            onAnimationFinishAction = () =>
            {
                OnVIPSlotReached();

                if (onFinished != null)
                    onFinished();
            };
        }

        void OnVIPSlotReached()
        {
            ShowGlow();
        }

        void PlayFlyOutAnimation(Action onFinished = null)
        {
            _animator.SetBool("goout", true);

            if (onFinished != null)
            {
                // The coroutine is started by its method name, so renaming WaitAndOnFinish breaks
                // this call without a compile error. With no callback, nothing waits.
                StartCoroutine("WaitAndOnFinish", onFinished);
            }
        }

        IEnumerator WaitAndOnFinish(Action onFinished)
        {
            // The end of the fly-out is timed, not reported by the animator: the callback runs ten
            // seconds after ExitParking.
            yield return new WaitForSeconds(10);

            onFinished();
        }

        void OnLeaveParkingFinished()
        {

        }

        void FinishCurrentAnimation()
        {
            // Replays the current layer-0 state at normalized time 1, so it jumps to its last
            // frame at once.
            AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
            _animator.Play(info.fullPathHash, 0, 1.0f);
        }


        public void OnAnimationFinished(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (onAnimationFinishAction != null)
                onAnimationFinishAction();

            // Clearing after the call makes each fly-in callback fire at most once.
            onAnimationFinishAction = null;
        }
        
        private void OnClicked()
        {
            // Clicks are ignored while a popup is visible. The flag is set only after this check,
            // so such a click can be made again later.
            if (_uiSystem.HasPopupVisible)
                return;

            if (_hasBeenClicked)
                return; 

            _hasBeenClicked = true;
            HideGlow();

            var watchPopup =_uiSystem.Popups.ShowWatchVIPVideoPopup();

            // Gems win whenever any passenger has a positive gems amount. The money multiplier is
            // used only when none does.
            if(HasGemsAsReward)
                watchPopup.RewardGems(GemsRewardAmount);
            else
                watchPopup.RewardMoney(MoneyRewardMultiplier);
        }
    }
}
