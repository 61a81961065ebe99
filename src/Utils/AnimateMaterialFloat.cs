/*
 * A PlayMaker action that tweens a named float on a material from a start value to a target value
 * over a duration, restarting its clock on each state entry and finishing the state once the
 * duration has passed.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class AnimateMaterialFloat : CustomPlayMakerActions
    {
        private float _timeElapsed;
        public FsmMaterial material;
        public FsmString property;
        public FsmFloat startValue;
        public FsmFloat targetValue;
        public FsmFloat duration;

        public override void OnEnter()
        {
            _timeElapsed = 0;
        }

        public override void OnUpdate()
        {
            _timeElapsed += Time.deltaTime;

            // On the last frame t goes past 1, and Mathf.Lerp clamps it, so the final value
            // written is exactly the target. A zero duration makes t infinite, which also clamps
            // to the target.
            var t = _timeElapsed / duration.Value;
            var value = Mathf.Lerp(startValue.Value, targetValue.Value, t);
            material.Value.SetFloat(property.Value, value);

            if (_timeElapsed >= duration.Value)
            {
                Finish();
            }
        }
    }
}
