/*
 * Letterboxes the main camera and the first camera whose name contains "Brand" to a fixed
 * width-to-height ratio, with a black background camera filling the bars. Start caches the cameras
 * in static fields. Static SetCamera then shrinks both viewport rects and creates or destroys the
 * background camera.
 */
using System;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI
{
    public class AspectRatioEnforcer : MonoBehaviour
    {
        public float _wantedAspectRatio = 0.5625f;
        /// <summary>
        /// Static copy of the most recently started instance's _wantedAspectRatio, read by the
        /// static SetCamera.
        /// </summary>
        private static float wantedAspectRatio;
        private static Camera mainCamera;
        private static Camera brandCamera;
        private static Camera backgroundCam;

        public void Start()
        {
            wantedAspectRatio = _wantedAspectRatio;
            if (mainCamera == null)
            {
                mainCamera = Camera.main;
            }

            if (brandCamera == null)
            {
                for (int i = 0; i < Camera.allCamerasCount; i++)
                {
                    if (Camera.allCameras[i].name.Contains("Brand"))
                    {
                        brandCamera = Camera.allCameras[i];
                        break;
                    }
                }
            }

            if (mainCamera == null)
            {
                return;
            }

            SetCamera();
		}

		public static void SetCamera()
		{
			if (mainCamera == null || PlatformServicesView.Instance.GameServiceSettings.IsInPortraitMode)
			{
				return;
			}

			float windowaspect = (float)Screen.width / Screen.height;
		    // Both ratios are truncated to two decimals before comparing: with the default 0.5625,
		    // a 1080x1920 window gives 0.5625, both become 0.56, and the cameras get the full
		    // screen.
		    if ((int)(windowaspect * 100) / 100f == (int)(wantedAspectRatio * 100) / 100f)
		    {
		        mainCamera.rect = new Rect(0f, 0f, 1f, 1f);
                brandCamera.rect = new Rect(0f, 0f, 1f, 1f);
                if (backgroundCam)
                {
                    Destroy(backgroundCam.gameObject);
                }
                return;
            }

			if (windowaspect > wantedAspectRatio)
		    {
				// We must cut off on the sides (letterboxing) 
				float inset = 1.0f - wantedAspectRatio / windowaspect;
				// Example: a 1920x1080 window (1.778) with 0.5625 gives inset 1 - 0.3164 = 0.6836,
				// so the view is 0.3164 wide starting at x 0.3418.
				mainCamera.rect = new Rect(inset / 2f, 0f, 1.0f - inset, 1.0f);
                brandCamera.rect = new Rect(inset / 2f, 0f, 1.0f - inset, 1.0f);
            }
		    else
		    {
				// Window narrower than wanted: bars go above and below, centered by the half
				// inset.
				float inset = 1.0f - windowaspect / wantedAspectRatio;
				mainCamera.rect = new Rect(0f, inset / 2f, 1.0f, 1.0f - inset);
                brandCamera.rect = new Rect(0f, inset / 2f, 1.0f, 1.0f - inset);
			}

            if (backgroundCam == null)
            {
			    backgroundCam = new GameObject("BackgroundCam", typeof(Camera)).GetComponent<Camera>();
                backgroundCam.transform.SetParent(mainCamera.transform.parent);
                backgroundCam.name = "LetterBoxing";
                // The lowest depth makes it render before every other camera; with cullingMask 0
                // it draws only its black clear, which shows outside the shrunk rects.
                backgroundCam.depth = Int32.MinValue;
                backgroundCam.clearFlags = CameraClearFlags.SolidColor;
                backgroundCam.backgroundColor = Color.black;
                backgroundCam.cullingMask = 0;   
            }
		}
    }
}
