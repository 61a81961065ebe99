using UnityEngine;

namespace Zaltanix.IdleMarket.Utils.Animations.StateMachineBehaviours
{
    /// <summary>
    /// Put on an animator state: tells its listener once each time the state reaches its end.
    /// </summary>
    public class FinishReporter : StateMachineBehaviour
    {
        public IAnimationFinishListener listener;

        private bool _hasReported;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _hasReported = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_hasReported || stateInfo.normalizedTime < 1f)
            {
                return;
            }

            _hasReported = true;
            listener?.OnAnimationFinished(animator, stateInfo, layerIndex);
        }
    }
}
