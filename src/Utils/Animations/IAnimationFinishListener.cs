using UnityEngine;

namespace Zaltanix.IdleMarket.Utils.Animations
{
    /// <summary>
    /// Told by a FinishReporter when an animator state has played to its end.
    /// </summary>
    public interface IAnimationFinishListener
    {
        void OnAnimationFinished(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    }
}
