/*
 * Shows a gacha machine model in front of a dedicated camera. Show clears any previous machine and
 * enables the camera object. It then loads the machine prefab from a Resources path chosen by the
 * machine type and instantiates it under the container with no offset or rotation. Finally it
 * rebinds the animator and plays its "Shop" state. Hide disables the camera and destroys the
 * machine.
 */
using Zaltanix.IdleMarket.Gacha;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class GachaShopCamera : MonoBehaviour
    {
        [SerializeField] private Camera _gachaShopCamera;

        [SerializeField] private Transform _machineContainer;
        [SerializeField] private Animator _machineAnimator;

        private GameObject _machine;

        public void Show(EGachaMachine gachaType)
        {
            Clean();
            _gachaShopCamera.gameObject.SetActive(true);
            SetGacha(gachaType);
            
            // Rebind runs after the new machine is parented, so the animator binds to the changed
            // hierarchy before "Shop" plays.
            _machineAnimator.Rebind();
            _machineAnimator.Play("Shop");
        }

        public void Hide()
        {
            _gachaShopCamera.gameObject.SetActive(false);
            Clean();
        }

        public RenderTexture GetRenderTexture()
        {
            if (_gachaShopCamera != null)
                return _gachaShopCamera.targetTexture;
            return null;
        }

        private void SetGacha(EGachaMachine gachaType)
        {
            ActivateMachine(gachaType);
        }

        private void Clean()
        {
            if (_machine != null)
            {
                Destroy(_machine);
            }

            _machine = null;
        }

        private void ActivateMachine(EGachaMachine gachaType)
        {
            // Show has already called Clean, so this second call finds _machine null and does
            // nothing.
            Clean();
            SetMachine(gachaType);
        }

        private void SetMachine(EGachaMachine machine)
        {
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
        }

        public string GenerateMachinePrefabPath(EGachaMachine machine)
        {
            // For example, Premium yields "ThemePark/Machines/gacha_machine_vip". Any other enum
            // value returns just the folder path, so Load finds nothing and SetMachine logs an
            // error.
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
    }
}
