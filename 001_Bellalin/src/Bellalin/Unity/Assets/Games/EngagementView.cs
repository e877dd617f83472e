/*
 * Drives a pulsing sign-in prompt on the child named "Status". Initialization wires up its text
 * component and font. Each frame, Update fills in the localized prompt once and recomputes the
 * opacity from an elapsed-time sine wave. While the data context reports signing in, the prompt
 * stays hidden at zero opacity.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.Simulations;
using Bellalin.Unity.Assets.UI.ModernUI;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games
{
    public class EngagementView : ViewBase<Engagement>
    {
        private GameObjectPlus promptGameObject;

        private TextMeshPro label;

        private float startTime;

        /// <summary>
        /// Set once the prompt text has been written, so localization runs at most once per view.
        /// </summary>
        private bool loadedText;

        public EngagementView()
        {
        }

        protected override void OnInitialize()
        {
            Transform toLightenTheWorld = base.transform.FindChild("Status");
            TextMeshPro statusText = toLightenTheWorld.GetComponent<TextMeshPro>();
            statusText.font = Fonts.Instance.MainTMPFont;
            this.promptGameObject = new GameObjectPlus(toLightenTheWorld.gameObject);
            // The text starts empty and is filled only after UpdateLabel's conditions first hold.
            statusText.text = string.Empty;
            this.label = statusText;
            this.UpdateLabel();
            if (base.DataContext.IsSigningIn)
            {
                this.promptGameObject.SetOpacity(0f);
            }
        }

        public void Update()
        {
            this.UpdateLabel();
            this.startTime += Time.deltaTime;
            // Opacity swings between 0.2 and 1.0 as the sine ranges over -1..1. At about 1.57
            // seconds elapsed it peaks at 1.0, and a full cycle takes about 6.28 seconds.
            float single = (!base.DataContext.IsSigningIn ? (Mathf.Sin(this.startTime) * 0.4f) + 0.6f : 0f);
            this.promptGameObject.SetOpacity(single);
        }

        private void UpdateLabel()
        {
            if (!base.DataContext.IsSigningIn && base.DataContext.ShowPressAUI && !this.loadedText)
            {
                this.loadedText = true;
                this.label.text = Strings.Localize(StringId.SignInMenu2, new object[] { base.DataContext.PlatformInputType, base.DataContext.PlatformSystemType });
            }
        }
    }
}
