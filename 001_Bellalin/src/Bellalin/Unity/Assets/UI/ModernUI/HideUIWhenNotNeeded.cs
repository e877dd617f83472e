/*
 * Deactivates its GameObject at Start on tablets or phones that have a built-in back button.
 */
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public class HideUIWhenNotNeeded : MonoBehaviour
    {

        public void Start()
        {
            if (PlatformServicesView.Instance.GameServiceSettings.IsTabletOrPhoneWithBuiltInBackButton)
                gameObject.SetActive(false);
        }
    }
}
