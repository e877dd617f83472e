/*
 * Shows the localized text of the menu's Back command at the bottom right and runs that command
 * when clicked. Setup must come before OnClick or OnLanguageChanged, because it stores the menu
 * and creates the label they use. PlatformInputType and PlatformSystemType should be set before
 * Setup and before a language change, since both calls pass them into the localization.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using UnityEngine;
using Resources = Bellalin.Unity.Assets.Resources;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    class FooterButton :  MonoBehaviour, IMenuControl
    {
        #region Members

        public bool IsSelected { get; set; }
        public PlatformType PlatformInputType { get; set; }
        public PlatformServicesType PlatformSystemType { get; set; }
        public Vector3 Dimensions { get; private set; }
        public float Padding { get { return 16f; } }
        public IconId Icon { get; private set; }
        
        #endregion

        #region Private Members

        private readonly Color normalFontColor = Color.white;
        private MenuGameStateBase menu;
        private TMPro.TextMeshProUGUI label;

        #endregion

        #region IMenuControl Implementation

        public void Initialize(object dataContext)
        {
        }
        public void Setup(MenuGameStateBase menu, float x, float y, float width)
        {
            // Each call adds a trigger BoxCollider, while the label below is created only on the
            // first call.
            var collider = gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            
            if (label == null)
            {
                // Set up the model
                var labelObject = gameObject.AddComponent<TMPro.TextMeshProUGUI>();
                labelObject.name = "Footer";
                labelObject.font = Fonts.Instance.MainTMPFont;
                labelObject.fontSize = Layout.Constants.OptionFontSize;
                labelObject.color = normalFontColor;
                labelObject.alignment = TMPro.TextAlignmentOptions.BottomRight;
                // Uses the menu argument here because this.menu is assigned only at the end of
                // Setup.
                labelObject.text = Resources.Strings.Localize(menu.Back.Id, PlatformInputType, PlatformSystemType);
                label = labelObject;
            }

            // Stretched across the bottom edge, one line of text high
            RectTransform trans = gameObject.GetComponent<RectTransform>();
            trans.sizeDelta = new Vector2(0, label.fontSize);
            trans.pivot = new Vector2(1, 0);
            trans.anchorMin = new Vector2(0, 0);
            trans.anchorMax = new Vector2(1, 0);

            this.menu = menu;
        }
        public void OnClick()
        {
            // Runs the Back command of the menu stored by Setup.
            menu.Back.Execute();
        }
        public void SelectOption()
        {
        }

        public void OnLanguageChanged()
        {
            // Re-reads the Back command's text with the current platform types, so the label
            // follows a language change.
            label.text = Resources.Strings.Localize(menu.Back.Id, PlatformInputType, PlatformSystemType);
        }

        #endregion
    }
}
