/*
 * Keeps one child instantiated from either the landscape prefab or the portrait prefab, choosing
 * between them on each layout pass by whether width is less than height. Each variant is
 * instantiated the first time its orientation is needed, and after that it is only switched active
 * or inactive, so switching back reuses the earlier instance. When a newly created instance leaves
 * both variants present, a message goes upward from this object's parent so that it and its
 * ancestors can initialize children.
 */
namespace Bellalin.Unity.Assets.Layout
{
    using UnityEngine;

    public class RelativeOrientationParent : RelativeControl
    {
        public GameObject LandscapePrefab;

        public GameObject PortraitPrefab;

        /// <summary>
        /// Null means no orientation has been chosen yet, so the first Scale call always selects
        /// and activates a variant.
        /// </summary>
        private bool? isPortrait;
        private Transform landscapeInstance;
        private Transform portraitInstance;

        public override void Scale(float newHeight, float newWidth)
        {
            // A square screen counts as landscape, because equal sides fail the less-than test.
            bool desiredOrientation = newWidth < newHeight;

            if (!isPortrait.HasValue || desiredOrientation != isPortrait.Value)
            {
                isPortrait = desiredOrientation;

                Transform currentActive, desiredActive;
                GameObject createPrefab;

                if (isPortrait.Value)
                {
                    currentActive = landscapeInstance;
                    desiredActive = portraitInstance;
                    createPrefab = PortraitPrefab;
                }
                else
                {
                    currentActive = portraitInstance;
                    desiredActive = landscapeInstance;
                    createPrefab = LandscapePrefab;
                }

                if (null != currentActive)
                {
                    currentActive.gameObject.SetActive(false);
                }

                if (null != desiredActive)
                {
                    desiredActive.gameObject.SetActive(true);
                }
                else
                {
                    var newTransform = GameObject.Instantiate(createPrefab).transform;
                    // Passing false keeps the prefab's local position, rotation and scale relative
                    // to this object.
                    newTransform.SetParent(transform, false);
                    newTransform.gameObject.SetActive(true);

                    if (isPortrait.Value)
                    {
                        portraitInstance = newTransform;
                    }
                    else
                    {
                        landscapeInstance = newTransform;
                    }

                    if (portraitInstance != null && landscapeInstance != null)
                    {
                        //both variants of our parent are present, let them know
                        //that they can initialize children
                        transform.parent.SendMessageUpwards("NewChildrenRequireInitialization");
                    }
                }
            }
        }
    }
}
