/*
 * Tracks the screen size, converts coordinates through a camera, and handles fullscreen and
 * resolution choices. Each frame Update compares the current size with the last one it saw; the
 * current size is Screen's size, or the fixed Width and Height when UseFixed is set. On a change
 * it stores the new size, recomputes the world-space corners from Camera.main and raises
 * LayoutChanged. The static Instance is set in the constructor, so the most recently constructed
 * component wins. RelativeControl subclasses read Width and Height through Instance, and the
 * conversion methods use activeCamera, which Awake takes from this object unless SetCamera already
 * assigned one.
 */
namespace Bellalin.Unity.Assets.Layout
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Bellalin.Common.Models.Input;
    using Bellalin.Unity.Assets.UI;

    using UnityEngine;

    /// <summary>
    /// Container for various layout parameters
    /// </summary>
    public class LayoutManager : MonoBehaviour, IScreenManager
    {
        // If we have a true native resolution, we can use those values (but only in landscape mode)
        public int Height;
        /// <summary>
        /// When UseFixed is false, Update overwrites Height and Width with the screen size whenever
        /// that size changes. When UseFixed is true they are read as the size to use.
        /// </summary>
        public int Width;

        // Placeholders for state to detect resolution changes
        private int lastHeight;
        /// <summary>
        /// Both start at 0, so the first Update that sees a nonzero size always counts as a change
        /// and raises LayoutChanged.
        /// </summary>
        private int lastWidth;

        // Bounds of the camera in world coordinates;
        public Vector3 BottomRight;
        public Vector3 TopLeft;

        // Do we override the screen's h/w with our own?
        public bool UseFixed;

        /// <summary>
        /// Stays null until Awake or SetCamera runs, and the conversion methods would throw a
        /// NullReferenceException before then.
        /// </summary>
        private UnityEngine.Camera activeCamera;

        public event EventHandler LayoutChanged;

        public static LayoutManager Instance { get; private set; }

        public LayoutManager()
        {
            LayoutManager.Instance = this;
        }

        public bool VsyncEnabled
        {
            get { return QualitySettings.vSyncCount > 0; }
            set { QualitySettings.vSyncCount = value ? 1 : 0; }
        }


        public void Awake()
        {
            if (this.activeCamera == null)
            {
                this.ResetCamera();
            }

            // Calling Update here fills in Width, Height and the corners as soon as the component
            // wakes, instead of waiting for its first frame.
            this.Update();
        }

        public void ResetCamera()
        {
            this.activeCamera = this.GetComponent<Camera>();
        }

        public void SetCamera(Camera camera)
        {
            this.activeCamera = camera;
        }

        public Vector3 ViewportToWorldPoint(float x, float y, float z)
        {
            return this.activeCamera.ViewportToWorldPoint(new Vector3(x, y, z));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            return this.activeCamera.WorldToScreenPoint(world);
        }

        public Vector3 ScreenToWorldPoint(float x, float y)
        {
            // For ScreenToWorldPoint, z is the distance in world units from the camera. The point
            // returned therefore lies 15 units in front of activeCamera.
            return this.activeCamera.ScreenToWorldPoint(new Vector3(x, y, 15f));
        }

        public bool IsInPortraitMode()
        {
            return PlatformServicesView.Instance.GameServiceSettings.IsInPortraitMode;
        }

        /// <summary>
        /// Portrait mode counts as fullscreen even when Screen.fullScreen is false.
        /// </summary>
        public bool IsFullscreen()
        {
            // Fullscreen mode on Windows and Mac builds has limited resolution
            // We aren't allowed to change the resolution in fullscreen mode, so there's no point
            // but mobile devices are always fullscreened
            if (PlatformServicesView.Instance.GameServiceSettings.IsInPortraitMode)
            {
                return true;
            }

            return Screen.fullScreen;
        }

        /// <summary>
        /// In fullscreen this returns every mode Unity reports. Otherwise it builds a 16:9 list
        /// from half the capped maximum width up to that maximum.
        /// </summary>
        public ScreenResolution[] AvailableResolutions()
        {
            ScreenResolution[] result;
            if (this.IsFullscreen())
            {
                Resolution[] resolutions = Screen.resolutions;
                result = new ScreenResolution[resolutions.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    result[i] = new ScreenResolution
                                    {
                                        Width = resolutions[i].width,
                                        Height = resolutions[i].height
                                    };
                }
            }
            else
            {
                //get max width
                Resolution[] resolutions = Screen.resolutions;
                int maxWidth = 0;

                for (int i = 0; i < resolutions.Length; i++)
                {
                    maxWidth = Math.Max(resolutions[i].width, maxWidth);
                }

                // aspect ratio is width over height
                const float aspectRatio = 16f / 9f;

                // limit fullscreen resolution to 1920 x 1080 on 16:9 displays
                maxWidth = Math.Min(1920, maxWidth);
                // Worked example: a largest reported width of 2560 is capped to 1920, and
                // Ceiling(1920 / 1.777…) gives a maxHeight of 1080.
                int maxHeight = (int)Math.Ceiling(maxWidth / aspectRatio);

                //start halfway and go until you hit the max width

                const int widthIncrement = 200;
                // 200 / 1.777… is 112.5, and the int cast truncates it to 112.
                const int heightIncrement = (int)(widthIncrement / aspectRatio);

                // Worked example: with maxWidth 1920, maxHeight 1080 and a 1600-pixel-wide window,
                // the list is 960x540, 1160x652, 1360x764 and 1560x876. The loop then stops at
                // 1760, and 1920x1080 is appended.
                int width = maxWidth / 2;
                int height = maxHeight / 2;

                var resultList = new List<ScreenResolution>();

                // The loop stops at the current window width, so only sizes narrower than the
                // window enter the ladder. The maximum size is still appended after the loop.
                while ((width < maxWidth) && (width < Screen.width))
                {
                    resultList.Add(
                        new ScreenResolution
                            {
                                Width = width,
                                Height = height
                            });

                    width += widthIncrement;
                    height += heightIncrement;
                }
                resultList.Add(
                    new ScreenResolution
                        {
                            Width = maxWidth,
                            Height = maxHeight
                        });

                if (resultList.Count == 0)
                {
                    // In windows we don't expose resolution options - the window can be resized
                    resultList.Add(
                        new ScreenResolution
                            {
                                Width = Screen.width / 2,
                                Height = Screen.height / 2
                            });
                }
                result = resultList.ToArray();
            }
            return result;
        }

        public ScreenResolution CurrentScreenResolution()
        {
            // Fullscreen reports the display mode from Screen.currentResolution. Windowed mode
            // reports the window's own pixel size.
            if (this.IsFullscreen())
            {
                Resolution currentResolution = Screen.currentResolution;
                return new ScreenResolution
                           {
                               Width = currentResolution.width,
                               Height = currentResolution.height
                           };
            }
            return new ScreenResolution()
                       {
                           Width = Screen.width,
                           Height = Screen.height
                       };
        }

        // Update is called once per frame
        public void Update()
        {
            int currentHeight;
            int currentWidth;

            if (!this.UseFixed)
            {
                currentHeight = Screen.height;
                currentWidth = Screen.width;
            }
            else
            {
                currentHeight = this.Height;
                currentWidth = this.Width;
            }

            if ((currentHeight != this.lastHeight) ||
                (currentWidth != this.lastWidth))
            {
                this.Height = this.lastHeight = currentHeight;
                this.Width = this.lastWidth = currentWidth;

                // Corners are computed through Camera.main, not activeCamera. The screen point is
                // a Vector2, so its z becomes 0.
                this.BottomRight =
                    Camera.main.ScreenToWorldPoint(new Vector2(this.Width, 0));
                this.TopLeft =
                    Camera.main.ScreenToWorldPoint(new Vector2(0, this.Height));

                if (this.LayoutChanged != null)
                {
                    this.LayoutChanged(this, EventArgs.Empty);
                }

            }
        }

        /// <summary>
        /// Screen.dpi is 0 when Unity cannot determine it, and the scale then falls back to 1.
        /// Otherwise a 192 dpi screen gives a scale of 2.
        /// </summary>
        public static float GetScale()
        {
            if (Screen.dpi == 0)
            {
                return 1;
            }
            else
            {
                return Screen.dpi / 96.0f;
            }
        }

        public void ToggleFullscreen(bool isFullscreen)
        {
            Screen.fullScreen = isFullscreen;

            // Stopping all of this component's coroutines cancels any pending SetMaxResolution or
            // UpdateAspectRatio. Without this, switching quickly to windowed mode could still be
            // followed by a delayed maximum fullscreen resolution.
            StopAllCoroutines();
            if (isFullscreen)
            {
                this.StartCoroutine(this.SetMaxResolution());
            }
        }

        public void ChangeResolution(int width, int height)
        {
            // Passing IsFullscreen keeps the current mode, so changing the resolution never
            // toggles fullscreen.
            Screen.SetResolution(width, height, this.IsFullscreen());
            this.StartCoroutine(this.UpdateAspectRatio());
        }

        public IEnumerator UpdateAspectRatio()
        {
            // AspectRatioEnforcer.SetCamera runs 0.2 seconds after the resolution request, not in
            // the same frame.
            yield return new WaitForSeconds(0.2f);
            AspectRatioEnforcer.SetCamera();
        }

        private IEnumerator SetMaxResolution()
        {
            yield return new WaitForSeconds(0.2f);
            // Width and height are maximized separately. With modes 1920x1200 and 2560x1080, the
            // request becomes 2560x1200.
            Resolution[] supportedResolutions = Screen.resolutions;
            int maxWidth = 0;
            int maxHeight = 0;

            for (int i = 0; i < supportedResolutions.Length; ++i)
            {
                maxWidth = Math.Max(supportedResolutions[i].width, maxWidth);
                maxHeight = Math.Max(supportedResolutions[i].height, maxHeight);
            }

            Screen.SetResolution(maxWidth, maxHeight, true);
        }
    }
}
