/*
 * Shows the menu's title in a centred, auto-sized TextMeshPro label pinned to the top 80 units of
 * its parent. OnSetPosition creates the label once and sets its text. OnUpdate rewrites the text
 * only when the menu raises TitleChanged, then clears the flag. OnLanguageChanged relocalizes it,
 * so it needs OnSetPosition to have created the label first.
 */
using UnityEngine;
using UnityEngine.UI;
using Bellalin.Unity.Assets.UI;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using Games = Bellalin.Common.Models.Games;
using GameStates = Bellalin.Common.Models.Games.States;
using TMPro;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	public class TitleLabel : TumbleLabel
	{
		TMPro.TextMeshProUGUI label;

		public TitleLabel()
		{
		}

		protected override float Height {
			get {
				return 80;
			}
		}

		protected override float Offset {
			get {
				return -32;
			}
		}

		string TitleText {
			get {
				var format = Menu.AdditionalTitleInfoFormat;
				object[] additionalTitleInfo;
				var items = Menu.AdditionalTitleInfo;
				// With ReplaceValue the raw items become the title's format arguments; otherwise
				// the items are first localized through the format id and passed to the title as a
				// single argument.
				if(format == StringId.ReplaceValue) {
					additionalTitleInfo = items;
				} else {
					additionalTitleInfo = new object[] { Strings.Localize(format, items) };
				}

				var title = Menu.Title;
				// A Blank title produces empty text no matter what extra info the menu carries.
				if(title == StringId.Blank) {
					return string.Empty;
				} else if(additionalTitleInfo != null) {
					return Strings.Localize(title, additionalTitleInfo);
				} else {
					return Strings.Localize(title);
				}
			}
		}

		public override void OnLanguageChanged()
		{
			label.text = this.TitleText;
		}

		protected override void OnUpdate()
		{
			if(Menu.TitleChanged) {
				this.label.text = this.TitleText;
				Menu.TitleChanged = false;
			}
		}

		protected override void OnSetPosition()
		{
			if(label == null) {
				var labelTMP = this.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
				labelTMP.name = "Title";
				labelTMP.font = Fonts.Instance.PopUpTitleTMPFont;
				labelTMP.fontSize = 60;
				labelTMP.alignment = TextAlignmentOptions.Center;
				labelTMP.color = MenuControlBase.TITLE_FONT_COLOR;
				labelTMP.enableWordWrapping = false;
				labelTMP.OverflowMode = TextOverflowModes.Overflow;
				labelTMP.transform.localScale = Vector3.one;

				labelTMP.enableAutoSizing = true;
				labelTMP.fontSizeMax = Constants.FontSize;
				// Auto-sizing may shrink the text to a quarter of Constants.FontSize; portrait
				// mode doubles only the maximum.
				labelTMP.fontSizeMin = Constants.FontSize / 4;

				if(LayoutManager.Instance.IsInPortraitMode()) {
					labelTMP.fontSizeMax *= 2;
				}

				this.label = labelTMP;
			}

			this.label.text = this.TitleText;
		}

		protected override void SetupTransform(RectTransform rectTransform, float x, float y, float width, float height)
		{
			rectTransform.anchorMin = new Vector2(0, 1);
			rectTransform.anchorMax = new Vector2(1, 1);
			rectTransform.pivot = new Vector2(0.5f, 1);
			// With both anchors on the top edge and a bottom offset of -80, the rect is 80 tall,
			// matching Height.
			rectTransform.offsetMin = new Vector2(0, -80);
			rectTransform.offsetMax = new Vector2(0, 0);
		}
	}
}
