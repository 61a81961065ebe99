/*
 * Shows a research figure in front of a dedicated camera, and callers can fetch that camera's
 * target texture for display. Show first clears any previous figure. It then loads a prefab from
 * Resources by the lowercased ID, swaps its toon and shadow materials for colour or grey variants,
 * and parents it under the tier container that matches the research tier, playing that container's
 * animation. Hide deactivates the object and destroys the figure. The figure and its static model
 * are the only state kept between calls.
 */
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class EpicResearchCamera : MonoBehaviour
    {
        [Inject] private MarketGameStaticModel _gameStaticModel;

        [SerializeField] private Camera _epicResearchCamera;
        [SerializeField] private Animation[] _tierContainers;
        [SerializeField] private MeshRenderer[] _tierContainersRenderers;

        [SerializeField] private Material _toonMaterialColor;
        [SerializeField] private Material _toonMaterialGrey;

        [SerializeField] private Material[] _shadowColorMaterials;
        [SerializeField] private Material[] _shadowGreyMaterials;

        /// <summary>
        /// Figure created by the most recent Show; Clean destroys it.
        /// </summary>
        private GameObject _researchGameObject;
        
        private PremiumResearchStaticModel _staticModel;

        public void Show(string epicResearchID, bool isGreyScale)
        {
            Clean();
            gameObject.SetActive(true);
            SetCharacter(epicResearchID, isGreyScale);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            Clean();
        }

        private void Clean()
        {
            if (_researchGameObject != null)
            {
                Destroy(_researchGameObject);
            }

            // Destroy is deferred until the end of the frame, so the reference is cleared right
            // away to stop a later call from touching the dying object.
            _researchGameObject = null;

            _staticModel = null;
        }

        public RenderTexture GetRenderTexture()
        {
            if (_epicResearchCamera != null)
                return _epicResearchCamera.targetTexture;
            return null;
        }

        private void SetCharacter(string epicResearchID, bool isGreyscale = false)
        {
            _staticModel = _gameStaticModel.GetResearch(epicResearchID);

            // If the prefab is missing, the method logs and returns with _staticModel already set
            // and the tier containers left as they were.
            var prefab = Resources.Load<GameObject>("ThemePark/Figures3D/" + epicResearchID.ToLower());
            if (prefab == null)
            {
                Debug.LogError("No prefab with name " + epicResearchID + " found in resources.");
                return;
            }

            _researchGameObject = Instantiate(prefab);

            // The tier is clamped to the containers that exist. With 3 containers, tier 5 maps to
            // 2 and tier -1 maps to 0.
            var clampedTier = Mathf.Clamp(_staticModel.tier, 0, _tierContainers.Length - 1);

            var meshRenderer = _researchGameObject.GetComponent<MeshRenderer>();
            SetMaterials(meshRenderer, isGreyscale, clampedTier);

            ActivateTier(clampedTier);

            var tr = _researchGameObject.transform;
            // Local position and scale are reset so the figure sits at the container's origin at
            // unit size; its rotation is left as instantiated.
            tr.SetParent(_tierContainers[clampedTier].transform);
            tr.localPosition = Vector3.zero;
            tr.localScale = Vector3.one;
            _tierContainers[clampedTier].Play();
        }

        private void SetMaterials(MeshRenderer renderer, bool isGreyscale, int tier)
        {
            // The shadow index is clamped against the shadow array separately. With 2 shadow
            // materials, tier 2 gives index 1.
            var clampTier = Mathf.Clamp(tier,0,_shadowColorMaterials.Length-1);
            // renderer.sharedMaterials returns a copy of the array without instancing its
            // materials; edits take effect only when assigned back below.
            var materials = renderer.sharedMaterials;
            if (isGreyscale)
            {
                materials[0] = _toonMaterialGrey;
                // Slot 1 is replaced only when the mesh has a second material slot; slot 0 is
                // always replaced.
                if (materials.Length >= 2)
                {
                    materials[1] = _shadowGreyMaterials[clampTier];
                }
            }
            else
            {
                materials[0] = _toonMaterialColor;
                if (materials.Length >= 2)
                {
                    materials[1] = _shadowColorMaterials[clampTier];
                }
            }

            renderer.sharedMaterials = materials;
            // This uses the container-clamped tier, so _tierContainersRenderers needs at least as
            // many entries as _tierContainers.
            _tierContainersRenderers[tier].material = isGreyscale ? _toonMaterialGrey : _toonMaterialColor;
        }

        private void ActivateTier(int clampedTier)
        {
            // All containers are turned off first so that only the chosen tier's container stays
            // visible.
            foreach (var tier in _tierContainers)
            {
                tier.gameObject.SetActive(false);
            }

            _tierContainers[clampedTier].gameObject.SetActive(true);
        }
    }
}
