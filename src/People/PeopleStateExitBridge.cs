/*
 * Runs the last state of a person leaving by walking off the map. Enter starts the walk-out, and
 * Tick polls the view until it reports arrival. Tick then asks PeopleSystem to delete this person
 * by id.
 */
using Zaltanix.UnitWalk;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    internal class PeopleStateExitBridge : PeopleStateBase
    {
        private PeopleSystem _peopleSystem;
        
        private bool readyToDelete;

        public PeopleStateExitBridge(PeopleModel model, PeopleView view, MarketSystem market, PeopleSystem peopleSystem)
            : base(model, view, market)
        {
            _peopleSystem = peopleSystem;
        }

        public override void Enter()
        {
            // Reset on each Enter, since the same state object may be entered again.
            readyToDelete = false;
            _view.ExitWalkingOutOfMap(); 
        }

        public override void Tick(float deltaTime)
        {
            // The flag makes the delete request go out once, even though Tick may keep running
            // after arrival.
            if (_view.hasArrivedToZone && !readyToDelete)
            {
                readyToDelete = true;
                _peopleSystem.DeletePeople(_model.id);
            }
        }
    }
}
