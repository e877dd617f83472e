using Bellalin.Unity.Assets.Layout;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public class GlobalMenuView : MonoBehaviour
    {
        private Vector3 startPosition;

        public void Start()
        {
            // This point is 20 pixels right of the left edge and 20 below the top of the layout
            // height, converted to world space.
            Vector3 gameMenuPosition = Camera.main.ScreenToWorldPoint(new Vector2(20, LayoutManager.Instance.Height - 20));
            startPosition = gameMenuPosition;

            // Set the Z position to the current Z position
            startPosition.z = transform.localPosition.z;

            transform.localPosition = startPosition;

            // The menu is different for the modern UI since we have a global reset
            var globalReset = transform.FindChild("GlobalReset");
            // Requires a child named "GlobalReset". Without it FindChild returns null and this
            // line throws.
            Vector3 resetPosition = globalReset.transform.localPosition;
            resetPosition.y = -0.8f;
            globalReset.transform.localPosition = resetPosition;
        }
    }
}
