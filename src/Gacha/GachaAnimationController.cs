using System;
using UnityEngine;
#if PLAYMAKER
using HutongGames.PlayMaker;
#endif
using Zaltanix.IdleMarket.Utils;
using Zenject;
using Zaltanix.IdleMarket.UI;
using zaltanix.coreserver.calls.gachas;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Model;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Market;
using DG.Tweening;
using static Zaltanix.Core.Game.Audio.AudioSystem;

namespace Zaltanix.IdleMarket.Gacha
{
    public class GachaAnimationController : MonoBehaviour
    {
        private static readonly float[] TIER_MULTIPLIERS = new float[] { 1f, 1.5f, 2f, 4f };
    
    
#if PLAYMAKER

        [SerializeField] private PlayMakerFSM _playMaker = null;
        [SerializeField] private GachaOpeningMenu _menu = null;
        [SerializeField] private Transform _figureContainer = null;
        [SerializeField] private MeshFilter _baseMesh = null;
        [SerializeField] private Transform _machineContainer = null;
        [SerializeField] private MeshFilter _ballMesh = null;
        [SerializeField] private ParticleSystem[] _particlesByTier = null;
        
        [Header("Resources")]
        [SerializeField] private Mesh[] _baseMeshByTier = null;
        [SerializeField] private Mesh[] _ballMeshByTier = null;

        [Inject] private DiContainer _container = null;
        [Inject] private MarketGameStaticModel _staticModel = null;
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _dynamicModel = null;
        [Inject] private PremiumResearchesBackup _researchesBackup;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private AudioSystem _audioSystem;

        public int CurrentPrizeIndex
        {
            get { return _playMaker.Fsm.GetFsmInt("PrizeIndex") == null ? 0 : _playMaker.Fsm.GetFsmInt("PrizeIndex").Value; }
            private set
            {
                var fsmInt = _playMaker.Fsm.GetFsmInt("PrizeIndex");
                if (fsmInt != null)
                    fsmInt.Value = value;
            }
        }

        private GachaPrizesModel[] _prizes = null;

        private GameObject _figure = null;
        private GameObject _machine = null;
        private Action _onFinished = null;
        private Action _onLastPrizeFinished = null;
        private Sequence _menuSequence = null;
        private Sequence _moneySequence = null;

        public GachaPrizesModel CurrentPrize
        {
            get { return _prizes == null ? null : CurrentPrizeIndex < 0 ? null : CurrentPrizeIndex >= _prizes.Length ? null : _prizes[CurrentPrizeIndex]; }
        }

        public double MoneyFromTokens { get; private set; }

        public void Initialize(DiContainer container)
        {
            _container = container;
            _menu.Initialize();
            Stop();
        }

        public void Play(GachaPrizesModel[] prizes, EGachaMachine machine, Action onLastPrizeFinished = null, Action onFinished = null)
        {
            PrepareAudioForGacha();
            _prizes = prizes;
            _onLastPrizeFinished = onLastPrizeFinished;
            _onFinished = onFinished;
            _playMaker.gameObject.SetActive(true);
            _menu.onBackgroundClicked = OnBackgroundClicked;
            CurrentPrizeIndex = 0;
            var machinePath = GenerateMachinePrefabPath(machine);
            var machinePrefab = Resources.Load<GameObject>(machinePath);
            if (machinePrefab != null)
            {
                _machine = Instantiate(machinePrefab, _machineContainer);
                _machine.transform.localPosition = Vector3.zero;
                _machine.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.LogError("#Gachas# Missing prefab for gacha machine type " + machine + " at path " + machinePath);
            }

            foreach (var state in _playMaker.Fsm.States)
            {
                foreach (var action in state.Actions)
                {
                    _container.Inject(action);
                    if (action is GachaAction gachaAction)
                        gachaAction.Initialize(this);
                }
            }
        }

        private void Stop()
        {
            _playMaker.gameObject.SetActive(false);
            _menu.onBackgroundClicked = null;
            _prizes = null;
            CurrentPrizeIndex = 0;
            if (_machine != null)
                Destroy(_machine);
        }

        public void OnPlayMakerLastPrizeFinished()
        {
            _onLastPrizeFinished?.Invoke();
            _onLastPrizeFinished = null;
        }

        public void OnPlayMakerFinished()
        {
            Stop();
            _onFinished?.Invoke();
            _onFinished = null;
            ReanudeAudioFromGacha();
        }

        private void OnBackgroundClicked()
        {
            _playMaker.Fsm.Event("Tap");
        }

        public bool HasPrize(int prizeIndex)
        {
            if (_prizes == null)
                return false;

            if (prizeIndex < 0)
                return false;

            if (prizeIndex >= _prizes.Length)
                return false;

            return true;
        }

        public GachaPrizesModel GetPrize(int index)
        {
            if (!HasPrize(index))
                return null;

            return _prizes[index];
        }

        public string GenerateMachinePrefabPath(EGachaMachine machine)
        {
            var machinePath = "ThemePark/Machines/";
            switch (machine)
            {
                case EGachaMachine.Regular:
                    machinePath += "gacha_machine";
                    break;
                case EGachaMachine.Premium:
                    machinePath += "gacha_machine_vip";
                    break;
                case EGachaMachine.Legendary:
                    machinePath += "gacha_machine_legendary";
                    break;
            }

            return machinePath;
        }

        public void ShowPrize(int index, EGachaMachine machine = EGachaMachine.Regular)
        {
            if (!HasPrize(index))
                return;

            var prize = GetPrize(index);
            var prizeName = prize.json;
            var researchStaticModel = _staticModel.GetResearch(prizeName);
            var researchDynamicModel = _dynamicModel.GetPremiumResearch(prizeName);
            var prizeRelativePath = "ThemePark/Figures3D/" + prizeName.ToLower();
            var prizePrefab = Resources.Load<GameObject>(prizeRelativePath);
            if (prizePrefab != null)
            {
                _figure = Instantiate(prizePrefab, _figureContainer);
                _figure.transform.localPosition = Vector3.zero;
                _figure.transform.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.LogError("#Gachas# No prefab found at " + prizeRelativePath + " for gacha prize " + prizeName);
            }
            
            ShowBase(researchStaticModel);
            ShowBall(researchStaticModel);
            ShowParticles(researchStaticModel);
            if (researchDynamicModel.level >= researchStaticModel.max_level)
            {
                var backup = _researchesBackup.Get(prizeName);
                var levelBefore = backup != null ? backup.level : 1;
                var maxResearchLevel = researchStaticModel.max_level;
                var tokensSpentOnResearch = backup != null ? backup.tokens : 0;
                var totalTokensNeededForResearch = 0;
                for (var currentResearchLevel = levelBefore; currentResearchLevel < maxResearchLevel; currentResearchLevel++)
                {
                    var tokensNeededForCurrentResearchLevel = (int)researchStaticModel.TokensNeeded[currentResearchLevel];
                    totalTokensNeededForResearch += tokensNeededForCurrentResearchLevel;
                }
                totalTokensNeededForResearch -= tokensSpentOnResearch;
                var tokensRemainingInPrize = prize.value - totalTokensNeededForResearch;
                
                MoneyFromTokens = ConvertTokensToMoney(tokensRemainingInPrize, researchStaticModel.tier);
                _marketSystem.AddMoneyAmount(MoneyFromTokens);
            }
            else
            {
                MoneyFromTokens = 0;
            }
        }

        private void ShowBase(PremiumResearchStaticModel researchTemplate)
        {
            int baseTier = Mathf.Clamp(researchTemplate.tier, 0, _baseMeshByTier.Length - 1);
            _baseMesh.mesh = _baseMeshByTier[baseTier];
        }

        private void ShowBall(PremiumResearchStaticModel researchTemplate)
        {
            int ballTier = Mathf.Clamp(researchTemplate.tier, 0, _ballMeshByTier.Length - 1);
            _ballMesh.mesh = _ballMeshByTier[ballTier];
        }

        private void ShowParticles(PremiumResearchStaticModel researchTemplate)
        {
            int particlesTier = Mathf.Clamp(researchTemplate.tier, 0, _particlesByTier.Length - 1);
            for (int tierIndex = 0; tierIndex < _particlesByTier.Length; ++tierIndex)
                _particlesByTier[tierIndex].gameObject.SetActive(tierIndex == particlesTier);
        }

        private double ConvertTokensToMoney(int remainingTokens, int tier)
        {
            var market = _marketSystem.GetModel();
            var productionPerMinute = market.TotalProductionPerMinute;
            var multiplier = GetMultiplierForTier(tier);
            return remainingTokens * productionPerMinute * multiplier;
        }

        private static float GetMultiplierForTier(int tier)
        {
            if (tier < 0)
                return TIER_MULTIPLIERS[0];
            if (tier >= TIER_MULTIPLIERS.Length)
                return TIER_MULTIPLIERS[TIER_MULTIPLIERS.Length - 1];
            return TIER_MULTIPLIERS[tier];
        }

        public void HidePrize()
        {
            if (_figure != null)
                Destroy(_figure);
        }

        public void ShowMenu(int index, float duration = 0.2f, Action onFinished = null)
        {
            var prize = GetPrize(index);
            _menu.AssociateWith(prize);
            _menu.SubscribeToEvents();
            _menu.gameObject.SetActive(true);
            _menuSequence = _menu.ShowAnimated(duration);
            _menuSequence.AppendCallback(() =>
            {
                onFinished?.Invoke();
                _menuSequence = null;
            });
        }

        public void HideMenu(float duration = 0.2f, Action onFinished = null)
        {
            _menuSequence = _menu.HideAnimated(duration);
            _menuSequence.AppendCallback(()=> {
                _menu.UnSubscribeToEvents();
                _menu.gameObject.SetActive(false);
                onFinished?.Invoke();
                _menuSequence = null;
            });
        }

        public void FinishMenuSequenceInstantly()
        {
            if(_menuSequence != null)
                _menuSequence.Complete(true);
        }

        public void ShowMoneyData(float duration = 0.2f, Action onFinished = null)
        {
            _moneySequence = _menu.ShowMoneyData(MoneyFromTokens, duration);
            _moneySequence.AppendCallback(() =>
            {
                onFinished?.Invoke();
                _moneySequence = null;
            });
        }

        public void HideMoneyData(float duration = 0.2f, Action onFinished = null)
        {
            _moneySequence = _menu.HideMoneyData(duration);
            _moneySequence.AppendCallback(() =>
            {
                onFinished?.Invoke();
                _moneySequence = null;
            });
        }

        public void FinishMoneySequenceInstantly()
        {
            if (_moneySequence != null)
                _moneySequence.Complete(true);
        }

        private void PrepareAudioForGacha()
        {
            _audioSystem.StopAll();
            if (_audioSystem.IsMute(ECategory.MusicGlobal) == false)
            {
                _audioSystem.Stop(ECategory.MusicGlobal);
                _audioSystem.Play("gachas_music", ECategory.MusicGlobal);
            }
            if (_audioSystem.IsMute(ECategory.SFX) == false)
            {
                _audioSystem.SetVolume(ECategory.SFX, 0, 1);
                _audioSystem.Unmute(ECategory.SFXGameplay);
            }
            else
            {
                _audioSystem.Mute(ECategory.SFXGameplay);
            }
        }

        private void ReanudeAudioFromGacha()
        {
            if (_audioSystem.IsMute(ECategory.MusicGlobal) == false)
            {
                _audioSystem.Stop(ECategory.MusicGlobal);
                _audioSystem.Play("market_music_1", ECategory.MusicGlobal);
            }
            if (_audioSystem.IsMute(ECategory.SFX) == false)
            {
                _audioSystem.SetVolume(ECategory.SFX, 1, 1);
            }
            _audioSystem.Mute(ECategory.SFXGameplay);
        }
        
#endif // PLAYMAKER
    }
}
