/*
 * Plays the market evolution cutscene as one DOTween sequence. It parents the main camera to a
 * follow object, fades to white, runs the caller's visuals callback, plays the evolution prefab
 * with prestige music and the overlay menu, then restores camera, UI and market music. After the
 * first second, timing scales with the prefab clip's length. Tutorial input stays locked from the
 * start until the last step.
 */
using System;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Evolution;
using Zaltanix.IdleMarket.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zaltanix.Messaging;
using UnityEngine.Playables;
using TMPro;
using Zenject;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.IdleMarket.Tutorial;
using static Zaltanix.Core.Game.Audio.AudioSystem;

namespace Zaltanix.IdleMarket.Evolution
{
    /// <summary>
    /// Unity adds a PlayableDirector to the same GameObject when this component is added.
    /// </summary>
    [RequireComponent(typeof(PlayableDirector))]
    public class EvolutionAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Serializable so the Inspector can fill _visuals; pairs an evolution level with a camera
        /// clip.
        /// </summary>
        [Serializable]
        public struct EvolutionVisuals
        {
            public int evolution;
            public AnimationClip cameraAnimation;
        }

        [Header("Settings")]
        [SerializeField] private float _transitionsDuration = 0.2f;
        [SerializeField] private float _timeToChangeVisuals = 2;
        [SerializeField] private float _cameraTravelingDuration = 2;

        [Header("References")]
        [SerializeField] private UnityEngine.Camera _normalCamera = null;
        [SerializeField] private UnityEngine.Camera _evolutionCamera = null;
        [SerializeField] private EvolutionAnimationMenu _menu = null;
        [SerializeField] private AudioSource _music = null;
        /// <summary>
        /// Read by FindVisuals, which matches on evolution and uses the last entry as fallback.
        /// </summary>
        [SerializeField] private EvolutionVisuals[] _visuals = null;
        /// <summary>
        /// Its clip length sets the duration of every sequence step after the first second.
        /// </summary>
        [SerializeField] private Animation _evolutionPrefab = null;
        /// <summary>
        /// During the cutscene the normal camera is parented here with zeroed local position and
        /// rotation, so it moves with this object.
        /// </summary>
        [SerializeField] private GameObject _evolutionCameraFollow = null;

        /// <summary>
        /// Set by StartAnimation; a second call while a sequence runs overwrites them, so the
        /// earlier sequence then finishes with the newer OnFinished.
        /// </summary>
        private Action OnChangeVisuals = null;
        private Action OnFinished = null;
        [Inject] private AudioSystem _audioSystem = null;
        [Inject] private VIPSystem _vipSystem = null;
        [Inject] private IMessageBus _messageBus = null;
        [Inject] private TutorialSystem _tutorialSystem = null;

        [Inject] protected MarketSystem MarketSystem { get; private set; }
        [Inject] protected UISystem UISystem { get; private set; }

        private Animation _cameraAnimation;

        public bool IsInitialized { get; private set; }



        /// <summary>
        /// Repeated calls return early, so the menu is initialized once.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized) return;

            _menu.Initialize();
            IsInitialized = true;
        }

        /// <summary>
        /// Timeline with a 10 s clip: camera handoff and fade at 0 s, visuals callback at 0.25 s,
        /// prefab starts at 1.0 s, overlay shows at 2.0 s over 6.5 s, hides at 10.0 s over 1.0 s,
        /// and everything is restored at 11.0 s.
        /// </summary>
        public void StartAnimation(int evolutionLevel, Action onChangeVisuals = null, Action onFinished = null)
        {
            // Blocks input for the whole cutscene; the matching UnlockInput is the last action of
            // the final callback.
            _tutorialSystem.LockInput("perrito_bonito_123");
            OnChangeVisuals = onChangeVisuals;
            OnFinished = onFinished;
            var sequence = DOTween.Sequence();
            var duration = _evolutionPrefab.clip.length;
            // The "UI" id lets DOTween calls that target that id reach this sequence too.
            sequence.SetId("UI");
            sequence.AppendCallback(() => {
                // Pan and zoom are disabled before reparenting, so player input does not move the
                // camera while it follows the cutscene object.
                _normalCamera.GetComponent<CameraMovementController>().OnDisableFromTutorial();
                _normalCamera.GetComponent<CameraZoomController>().DisableZoomFromTutorial();
                _normalCamera.transform.parent = _evolutionCameraFollow.transform;
                _normalCamera.transform.localPosition = Vector3.zero;
                _normalCamera.transform.localRotation = Quaternion.identity;
                UISystem.GetEvolutionMenu().FadeToWhite();
            });
            sequence.AppendInterval(0.25f);
            sequence.AppendCallback(()=> {
                // Uses the captured parameter, not the OnChangeVisuals field.
                onChangeVisuals?.Invoke();
                _vipSystem.DestroyHelicopter();
            });
            sequence.AppendInterval(0.75f);
            sequence.AppendCallback(() =>
            {
                _evolutionPrefab.gameObject.SetActive(true);
                _evolutionPrefab.Play();
                UISystem.DisableMainMenu();
                UISystem.HideCurrentMenu();
                UISystem.HideHeader();
                // Music is swapped only when global music is unmuted; when muted, nothing starts.
                if (_audioSystem.IsMute(ECategory.MusicGlobal) == false)
                {
                    _audioSystem.Stop(ECategory.MusicGlobal);
                    _audioSystem.Play("prestige_music", ECategory.MusicGlobal, 1, AudioSystem.EPlayMode.Serie);
                }
            });
            // 10% of the clip passes before the overlay appears; the overlay then fades in over
            // 65%.
            sequence.AppendInterval(duration * 0.1f);
            sequence.AppendCallback(() => {
                ShowOverlayMenu(duration * 0.65f);
            });
            sequence.AppendInterval(duration * 0.8f);
            sequence.AppendCallback(() => {
                HideOverlayMenu(duration * 0.1f);
            });
            sequence.AppendInterval(duration * 0.10f);
            sequence.AppendCallback(() =>
            {
                // Setting parent to null keeps the camera's world position, so it stays where the
                // cutscene left it.
                _normalCamera.GetComponent<CameraMovementController>().OnEnableFromTutorial();
                _normalCamera.GetComponent<CameraZoomController>().EnableZoomFromTutorial();
                _normalCamera.transform.parent = null;
                UISystem.EnableMainMenu();
                UISystem.ShowHeader();
                UISystem.ShowMainMenu();
                // Evolution completion is broadcast before the caller's finish callback runs
                // through OnDirectorAnimationFinished.
                _messageBus.Notify(new EvolutionTutorialFinishedEvent());
                OnDirectorAnimationFinished();
                if (_audioSystem.IsMute(ECategory.MusicGlobal) == false)
                {
                    _audioSystem.Stop(ECategory.MusicGlobal);
                    _audioSystem.Play("market_music_1", ECategory.MusicGlobal, 1, AudioSystem.EPlayMode.Loop);
                }

                _evolutionPrefab.gameObject.SetActive(false);
                _tutorialSystem.UnlockInput();
            });
            sequence.Play();
        }

        /// <summary>
        /// Sets global music volume back to 1 only when music is unmuted, then invokes the stored
        /// finish callback if any.
        /// </summary>
        private void OnDirectorAnimationFinished()
        {
            if (_audioSystem.IsMute(ECategory.MusicGlobal) == false)
            {
                _audioSystem.SetVolume(ECategory.MusicGlobal, 1, 1);
            }
            OnFinished?.Invoke();
        }

        private void ShowMenu(float duration)
        {
            _menu.gameObject.SetActive(true);
            _menu.ShowAnimated(duration);
        }

        private void HideMenu(float duration)
        {
            // The menu is deactivated only after the hide tween completes, so it stays visible
            // while animating out.
            _menu.HideAnimated(duration).OnComplete(()=>_menu.gameObject.SetActive(false));
        }

        private void ShowOverlayMenu(float duration = 1f)
        {
            UISystem.ShowPrestigeMenu(duration);
        }

        private void HideOverlayMenu(float duration = 1f)
        {
            UISystem.HidePrestigeMenu(duration);
        }

        private void SwitchToEvolutionCamera()
        {
            _normalCamera.gameObject.SetActive(false);
            _evolutionCamera.gameObject.SetActive(true);
        }

        private void SwitchToNormalCamera()
        {
            _normalCamera.gameObject.SetActive(true);
            _evolutionCamera.gameObject.SetActive(false);
        }

        private void ApplyVisuals(int level)
        {
            var visuals = FindVisuals(level);
            _cameraAnimation.clip = visuals.cameraAnimation;
            var multiplier = MarketSystem.GetEvolutionMultiplier(level);
        }

        /// <summary>
        /// Linear search by evolution. Unknown levels fall back to the last entry: with entries for
        /// 1 and 2, asking for 5 returns the entry for 2. An empty array makes the fallback index
        /// -1 and throws.
        /// </summary>
        private EvolutionVisuals FindVisuals(int evolution)
        {
            for (int i = 0; i < _visuals.Length; i++)
            {
                if (_visuals[i].evolution == evolution)
                {
                    return _visuals[i];
                }
            }

            return _visuals[_visuals.Length - 1];
        }
    }
}
