using System;
using DG.Tweening;
using Zaltanix.IdleMarket.Market;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.BuildAnimation
{
    /// <summary>
    /// Plays the effect of a shop built for the first time: the shop's level visual grows from
    /// nothing while the build particles play at its place, then the callback runs.
    /// </summary>
    public class BuildAnimationController : MonoBehaviour
    {
        [Inject]
        private MarketSystem _marketSystem;

        [SerializeField]
        private ParticleSystem _buildParticles;

        [SerializeField]
        private float _duration = 1f;

        public void Initialize()
        {
            if (_buildParticles != null)
            {
                _buildParticles.Stop();
            }
        }

        public void Play(string zone, Action onFinished)
        {
            Transform visual = _marketSystem.FindView(zone).VisualElement.transform;

            if (_buildParticles != null)
            {
                _buildParticles.transform.position = visual.position;
                _buildParticles.Play();
            }

            Vector3 scale = visual.localScale;
            visual.localScale = Vector3.zero;
            visual.DOScale(scale, _duration).SetEase(Ease.OutBack).OnComplete(() => onFinished?.Invoke());
        }
    }
}
