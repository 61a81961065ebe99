/*
 * Shows a VIP person. Initialize caches the Animator. SpawnPerson activates the figure at the
 * parking controller's VIP client point and sets IsOnVIPZone. ShowMoney fires the "gold_party"
 * trigger and shows checkout pay feedback with an amount of zero.
 */
using Zaltanix.IdleMarket.People;
using UnityEngine;
using DG.Tweening;

namespace Zaltanix.IdleMarket.VIP
{
    public class PeopleVIPView : PeopleView
    {
        private Animator _animator;

        public bool IsOnVIPZone { get; private set; } = false;

        private readonly string LEAVE_PARKING_ANIMATION_STATE = "LeaveParking";

        public override void Initialize(PeopleModel model)
        {
            base.Initialize(model);
            // Fetched after base initialisation; ShowMoney needs it to be set.
            _animator = GetComponent<Animator>();
        }

        public override void SpawnPerson()
        {
            IsOnVIPZone = true;
            _man.gameObject.SetActive(true);
            _man.transform.position = _marketSystem.parkingController.VipClientPoint;
        }

        public void ShowMoney()
        {
            _animator.SetTrigger("gold_party");
            ShowPayInCheckoutFeedback(0d);
        }

    }
}
