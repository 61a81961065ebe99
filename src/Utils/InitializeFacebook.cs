/*
 * On Awake, initializes the Facebook SDK if it is not yet initialized and records an app
 * activation, either immediately or from the init callback once initialization has succeeded.
 */
using Facebook.Unity;
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    public class InitializeFacebook : MonoBehaviour
    {
        private void Awake()
        {
            if (!FB.IsInitialized)
                FB.Init(InitCallback);
            else
                FB.ActivateApp();
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
                FB.ActivateApp();
        }
    }
}
