/*
 * Moves a VIP car to and from its dedicated VIP parking slot and plays glow particles while it
 * waits there. EnterParking hides the glow and starts travel; arriving at the slot shows the glow
 * and clears goingToParking. ForcePark jumps straight to the end state of whatever travel phase is
 * under way.
 */
using Zaltanix.IdleMarket.Cars;
using UnityEngine;

namespace Zaltanix.IdleMarket.VIP
{
    public class CarVIPView : CarView
    {
        [SerializeField] private ParticleSystem _glowParticles;
        public override bool EnterParking()
        {
            goingToParking = true;
            HideGlow();
            _car.GoToVipParkingSlot(OnVIPSlotReached);
            // Always returns true, so a VIP car always reports that it is entering parking.
            return true;
        }

        public override void ExitParking()
        {
            hasArrivedToZone = false;
            // Clears hasArrivedToZone first, then starts the exit travel with
            // OnLeaveParkingFinished as its callback.
            _car.LeaveParkingFromVipSlot(OnLeaveParkingFinished);
        }

        public override void ForcePark()
        {
            switch (_car.TravelPhase)
            {
                // Cars still on the way in are snapped into the VIP slot, and cars leaving are
                // placed outside; both paths then run the same callback that normal travel would.
                case CarMovementView.Phase.ParkingIn:
                case CarMovementView.Phase.TravelingToVipSlot:
                    _car.FinishCurrentTravelInstantly();
                    _car.ParkInVipSlotInstantly();
                    OnVIPSlotReached();
                    break;
                case CarMovementView.Phase.ParkingOut:
                    _car.PlaceOutsideParking();
                    OnLeaveParkingFinished();
                    break;
                case CarMovementView.Phase.TravelingOutOfParking:
                    _car.FinishCurrentTravelInstantly();
                    _car.PlaceOutsideParking();
                    OnLeaveParkingFinished();
                    break;
                case CarMovementView.Phase.Parked:
                    // Do nothing
                    break;
                default:
                    // Do nothing
                    break;
            }
        }
        
        public void ShowGlow() => _glowParticles.Play();
        public void HideGlow() => _glowParticles.Stop();
        
        private void OnVIPSlotReached()
        {
            ShowGlow();
            goingToParking = false;
        }
    }
}
