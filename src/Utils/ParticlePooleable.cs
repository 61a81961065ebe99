using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Pool;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// A pooled particle effect: played under a parent, it goes back to the gameplay pool by itself
    /// once its lifetime is over.
    /// </summary>
    public class ParticlePooleable : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _particles;
        [SerializeField] private float _lifetime = 2f;

        [Inject(Id = "gameplay")] private GameObjectPool _pool;

        private float _timeLeft;
        private bool _isPlaying;

        public void Play(Transform parent, Vector3 localPosition)
        {
            transform.SetParent(parent);
            transform.localPosition = localPosition;
            _timeLeft = _lifetime;
            _isPlaying = true;
            _particles.Play();
        }

        /// <summary>
        /// Stops the effect and returns it to the pool; does nothing if it is not playing.
        /// </summary>
        public void Dispose()
        {
            if (!_isPlaying)
            {
                return;
            }

            _isPlaying = false;
            _particles.Stop();
            _pool.unloadObject(gameObject);
        }

        private void Update()
        {
            if (!_isPlaying)
            {
                return;
            }

            _timeLeft -= Time.deltaTime;
            if (_timeLeft <= 0f)
            {
                Dispose();
            }
        }
    }
}
