/*
 * Pauses gameplay while a video ad is on screen and resumes it afterwards. Initialize stores the
 * gameplay system, bus and pool, then subscribes: opened and started events go to the start
 * handler, which purges the pool and pauses; ended, failed, rewarded and closed events go to the
 * end handler, which resumes. Finish removes the same six subscriptions, so it needs Initialize to
 * have set the bus first.
 */
using Zaltanix.Messaging;
using zaltanix.video.events;
using Zaltanix.IdleMarket.Pool;

namespace Zaltanix.IdleMarket
{
    public class GameVideoEventsReceiver
    {
        private GameplaySystem _gameplaySystem;
        private IMessageBus _messageBus;
        private GameObjectPool _pool;

        public void Initialize(GameplaySystem gameplaySystem, IMessageBus busToUse, GameObjectPool pool)
        {
            _gameplaySystem = gameplaySystem;
            _messageBus = busToUse;
            _pool = pool;

            // Subscribing last means the handlers can rely on all three fields already being set.
            SubscribToVideoEvents();
        }

        public void Finish()
        {
            UnSubscribToVideoEvents();
        }

        private void SubscribToVideoEvents()
        {
            _messageBus.Subscribe<OpenedVideo>(OnVideoStart);
            _messageBus.Subscribe<StartedVideo>(OnVideoStart);
            _messageBus.Subscribe<EndedVideo>(OnVideoEnd);
            _messageBus.Subscribe<FailedVideo>(OnVideoEnd);
            _messageBus.Subscribe<RewardedVideo>(OnVideoEnd);
            _messageBus.Subscribe<ClosedVideo>(OnVideoEnd);
        }

        private void UnSubscribToVideoEvents()
        {
            _messageBus.UnSubscribe<OpenedVideo>(OnVideoStart);
            _messageBus.UnSubscribe<StartedVideo>(OnVideoStart);
            _messageBus.UnSubscribe<EndedVideo>(OnVideoEnd);
            _messageBus.UnSubscribe<FailedVideo>(OnVideoEnd);
            _messageBus.UnSubscribe<RewardedVideo>(OnVideoEnd);
            _messageBus.UnSubscribe<ClosedVideo>(OnVideoEnd);
        }

        private void OnVideoStart(IMessageBusEvent eventData)
        {
            // Both the opened and the started event land here, so one video can purge and pause
            // twice.
            _pool.Purge();
            _gameplaySystem.Pause();
        }

        private void OnVideoEnd(IMessageBusEvent eventData)
        {
            // Any of the four closing events resumes, so a rewarded event followed by a closed one
            // calls Resume twice.
            _gameplaySystem.Resume();
        }

    }
}
