/*
 * Shows a localized loading label and spins a transform while the object is enabled.
 */
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.UI.ModernUI;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI
{
    public class GlobalSpinner : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI label;
        [SerializeField]
        private Transform spinner;

        public void OnEnable()
        {
            if (label != null && spinner != null)
            {
                label.text = Strings.Localize(Common.Models.Resources.StringId.LoadingText);
                // Each enable restarts the spin from zero rotation.
                spinner.localEulerAngles = Vector3.zero;
            }
        }

        public void Update()
        {
            // localEulerAngles are in degrees, so this turns about 31.4 degrees per second,
            // clockwise because of the negative sign.
            spinner.localEulerAngles = new Vector3(
                spinner.localEulerAngles.x,
                spinner.localEulerAngles.y,
                spinner.localEulerAngles.z - Mathf.PI * 2f * 5f * Time.deltaTime);
        }
    }
}
