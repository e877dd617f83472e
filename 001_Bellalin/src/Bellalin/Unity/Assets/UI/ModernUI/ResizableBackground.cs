/*
 * Animates a child named Background toward a requested height and fades its image with the height.
 * Show and Hide set the target (Hide returns to the baseline of 100) and resize this object's own
 * rect at once. Update then moves the drawn height toward the target at 3200 units per second,
 * adding Padding above and below. Start must run first to cache the transforms. Show turns Overlay
 * on, and Update turns Overlay and the image off once the height settles back at 100.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    public class ResizableBackground : MonoBehaviour
    {
        public bool UseTargetAlpha;
        public float TargetAlpha = 1.0f;
        public float Padding = 20.0f;
        public GameObject Overlay;

        public bool IsShowing { get; private set; }

        int stack;
        float targetHeight;
        float height;
        RectTransform rectTransform;
        Image image;
        RectTransform parentTransform;
        int backgroundWidth;

        public void Start()
        {
            parentTransform = GetComponent<RectTransform>();
            height = 100;
            targetHeight = 100;
            var background = transform.FindChild("Background");
            backgroundWidth = 0;
            rectTransform = background.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(backgroundWidth, targetHeight + 2 * Padding);
            image = background.GetComponent<Image>();
            if(image != null) {
                image.gameObject.SetActive(false);
            }
        }

        public void Show(int targetWidth, int targetHeight, bool animate)
        {
            stack++;
            SetBackgroundHeight(targetWidth, targetHeight, animate, false);
            IsShowing = true;
            Overlay.SetActive(true);
        }

        public void Hide(bool animate)
        {
            stack--;
            SetBackgroundHeight(-1, 100, animate, true);
            IsShowing = false;
        }

        public void Update()
        {
            if(targetHeight != height) {
                var direction = Mathf.Sign(targetHeight - height) * Time.deltaTime * 3200;
                var max = targetHeight > height ? targetHeight : height;
                var min = targetHeight > height ? height : targetHeight;

                // The clamp lies between the old height and the target, so a step never overshoots
                // and the height lands exactly on the target, which makes the == 100 test below
                // reliable.
                height = Mathf.Min(max, Mathf.Max(min, height + direction));
                rectTransform.sizeDelta = new Vector2(backgroundWidth, height + 2 * Padding);
                if(image != null) {
                    var alpha = TargetAlpha;
                    if(!UseTargetAlpha) {
                        // Without a fixed alpha, opacity grows over the first 50 units above 100:
                        // a height of 125 gives 0.75 * 0.5 = 0.375, and 150 or more gives 0.75.
                        alpha = 0.75f * Mathf.Min(1, (height - 100) / 50);
                    }
                    image.CrossFadeAlpha(alpha, 0, true);
                    if(height == 100 && image.gameObject.activeSelf) {
                        image.gameObject.SetActive(false);
                        Overlay.SetActive(false);
                    } else if(height > 100 && !image.gameObject.activeSelf) {
                        image.gameObject.SetActive(true);
                    }
                }
            }
        }

        void SetBackgroundHeight(int targetWidth, int targetHeight, bool animate, bool hideWhenFinished)
        {
            this.targetHeight = targetHeight;
            // This object's rect takes the new height immediately, while the Background child
            // catches up frame by frame in Update.
            parentTransform.sizeDelta = new Vector2(0, targetHeight);
        }
    }
}
