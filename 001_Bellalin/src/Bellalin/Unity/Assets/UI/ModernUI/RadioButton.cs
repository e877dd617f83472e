/*
 * RadioButton is a menu control that shows an argument command's options through one
 * RadioButtonCell beside a label, and RadioButtonCell renders the current option with arrow
 * sprites. OnInitialize must run first: it takes the command from DataContext, builds the label
 * and a cell seeded with Options[0], and adds a Button whose click steps the index left or right
 * by mouse position. OnUpdate polls command.SelectedIndex every frame, pushes changes into the
 * cell and drives the highlight fades. The cell shows no text until OnSetPosition hands it the
 * menu, because UpdateValue returns early while the menu is null.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Games.States;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Resources;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using Bellalin.Common.Models.Commands;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	class RadioButton : MenuControlBase
	{
		RadioButtonCell option;
		LabelMenuOption label;
		IArgumentCommand command;
		/// <summary>
		/// Fade progress kept in 0..1; it rises while selected and falls otherwise at 8 per second,
		/// so at 60 fps each frame moves it by about 0.133 and a full fade takes about 8 frames.
		/// </summary>
		float timer;
		/// <summary>
		/// Set to this control in OnInitialize; MoveLeft and MoveRight call SelectOption on it
		/// before queuing input.
		/// </summary>
		public IMenuControl Parent;
		/// <summary>
		/// Index last pushed into the cell. It starts at 0, matching the Options[0] the cell was
		/// built with, so OnUpdate calls SetValue only once the command's index really differs.
		/// </summary>
		int selectedOption;
		readonly Color selectedFontColor = Color.black;
		readonly Color normalFontColor = Color.white;

		public RadioButton()
		{
		}

		public override void OnClick()
		{
			// Clicks are handled only when touch or mouse input is available, and they switch the
			// data context to the touch controller.
			if(PlatformServicesView.Instance.GameServiceSettings.TouchOrMouseUsageAvailable) {
				// The result is -1 or +1; Mathf.Sign returns 1 for zero, so a click exactly at the
				// reference point counts as a step to the right.
				var direction = option.GetDirectionFrom(UnityEngine.Input.mousePosition);
				DataContext.SetController(TouchController.Instance);
				// Adding Options.Length before the modulo keeps the index non-negative: with 3
				// options at index 0 and direction -1, (0 - 1 + 3) % 3 = 2 wraps to the last
				// option. Executing would step once more, so the click only sets the index.
				command.SelectedIndex = (command.SelectedIndex + direction + command.Options.Length) % command.Options.Length;
			}
		}

		/// <summary>
		/// Removes the OnClick listener that OnInitialize added to this object's Button.
		/// </summary>
		public override void SoftDestroy()
		{
			base.SoftDestroy();
			var button = gameObject.GetComponent<Button>();
			if(button != null) {
				button.onClick.RemoveListener(OnClick);
			}
		}

		public override void OnLanguageChanged()
		{
			// Relocalizes both the label and the cell text, so switching language needs no rebuild
			// of either.
			label.Refresh(command, PlatformInputType, PlatformSystemType);

			var offset = 0;
			if(LayoutManager.Instance.IsInPortraitMode())
				offset = 16;

			option.OnLanguageChanged();
		}

		protected override void OnUpdate()
		{
			if(selectedOption != command.SelectedIndex) {
				selectedOption = command.SelectedIndex;
				option.SetValue(command.Options[command.SelectedIndex], command);
			}

			// The cell's own selected fade is suppressed in portrait mode, while the label still
			// follows IsSelected.
			option.IsSelected = IsSelected && !LayoutManager.Instance.IsInPortraitMode();
			option.IsActive = true;
			option.DoUpdate();

			var direction = IsSelected ? 1 : -1;
			timer = Mathf.Min(1, Mathf.Max(0, timer + Time.deltaTime * direction * 8));

			label.IsSelected = IsSelected;
			label.Opacity = DataContext.Opacity;

			CopyFromModel();
		}

		/// <summary>
		/// Sizes the label and passes the menu to the cell, which is the first point where the cell
		/// can build its text. The cell width is reduced by 16 in portrait, so 400 becomes 384.
		/// </summary>
		protected override void OnSetPosition()
		{
			var offset = 0;
			var backButtonOffset = 0;
			if(LayoutManager.Instance.IsInPortraitMode()) {
				offset = 16;
				backButtonOffset = -4;
			}

			label.SetDimensions(Dimensions.x, Dimensions.y);

			PositionCells();

			option.SetMenu(Menu);
			option.SetWidth(Dimensions.x - offset);
		}

		protected override void OnInitialize()
		{
			Parent = this;
			// Cast with as, so this control requires the inner command to implement
			// IArgumentCommand and to have at least one option; Options[0] is read below.
			command = DataContext.InnerCommand as IArgumentCommand;

			label = gameObject.AddComponent<LabelMenuOption>();
			label.Setup(5, false, command, PlatformInputType, PlatformSystemType);
			label.RaycastTarget = false;

			var buttonWidth = Dimensions.x;

			// The cell always starts from the first option, whatever SelectedIndex is; OnUpdate's
			// first comparison replaces it if the index is not 0.
			var item = command.Options[0];
			var go = new GameObject();
			var cell = go.AddComponent<RadioButtonCell>();
			cell.transform.SetParent(this.transform, false);
			cell.Setup(item, command, this);

			option = cell;

			CopyFromModel();

			var button = gameObject.AddComponent<Button>();
			// No button transition, because highlighting comes from the per-frame fades in
			// OnUpdate and DoUpdate.
			button.transition = Selectable.Transition.None;
			button.onClick.AddListener(OnClick);
		}

		void PositionCells()
		{
		}

		void CopyFromModel()
		{
			option.SetAlpha(DataContext.Opacity);
		}

		/// <summary>
		/// MoveLeft and MoveRight first select this control in its parent, and with touch or mouse
		/// available they then queue a Left or Right action on the touch controller.
		/// </summary>
		internal void MoveLeft()
		{
			Parent.SelectOption();

			if(PlatformServicesView.Instance.GameServiceSettings.TouchOrMouseUsageAvailable) {
				TouchController.Instance.AddInput(ActionType.Left);
			}
		}

		internal void MoveRight()
		{
			Parent.SelectOption();

			if(PlatformServicesView.Instance.GameServiceSettings.TouchOrMouseUsageAvailable) {
				TouchController.Instance.AddInput(ActionType.Right);
			}
		}
	}

	/// <summary>
	/// Holds one option's text label and, in portrait mode with a non-default command state, an
	/// invisible hit target whose screen position GetDirectionFrom uses to turn a click into a step
	/// direction.
	/// </summary>
	class RadioButtonCell : MonoBehaviour
	{
		/// <summary>
		/// Static and shared by all cells, so it is found once as the first camera whose name
		/// contains "Brand"; while no such camera exists it stays null and the search runs again on
		/// each call.
		/// </summary>
		static Camera brandCamera;
		TMPro.TextMeshProUGUI option;
		Image[] chevrons;
		readonly Color normalFontColor = Color.black;
		readonly Color selectedFontColor = Color.white;
		/// <summary>
		/// Only y is read: the portrait hit target is 32 * 2 * Constants.PortraitMenuScale tall.
		/// </summary>
		readonly Vector3 ButtonHeight = new Vector3(0, 32);
		object value;
		Common.Models.Games.States.MenuGameStateBase menu;
		IArgumentCommand command;
		/// <summary>
		/// Changed only by OnHover, and only while the command is Disabled or ReadOnly.
		/// </summary>
		bool isHovered;
		float timer;
		bool isActive;
		Image hitTarget;
		float width;

		public bool IsActive {
			get {
				return isActive;
			}
			set {
				isActive = value;
			}
		}

		public bool IsSelected {
			get;
			set;
		}

		public void SetMenu(Common.Models.Games.States.MenuGameStateBase menu)
		{
			this.menu = menu;
			UpdateValue();
		}

		/// <summary>
		/// When active or hovered, the text lerps from the unhighlighted to the highlighted colour
		/// as timer rises; otherwise it runs the reverse. RadioButton sets IsActive to true before
		/// every call.
		/// </summary>
		public void DoUpdate()
		{
			var unhighlighted = MenuControlBase.UNHIGHLIGHTED_FONT_COLOR;
			var highlighted = MenuControlBase.HIGHLIGHTED_FONT_COLOR;

			var start = IsActive || isHovered ? unhighlighted : highlighted;
			var end = IsActive || isHovered ? highlighted : unhighlighted;

			var direction = IsSelected ? 1 : -1;
			timer = Mathf.Min(1, Mathf.Max(0, timer + Time.deltaTime * direction * 8));

			option.color = Color.Lerp(start, end, timer);
		}

		public void SetWidth(float width)
		{
			var backButtonOffset = 0;
			if(LayoutManager.Instance.IsInPortraitMode()) {
				backButtonOffset = -4;
			}

			this.width = width;
		}

		/// <summary>
		/// While the culture is changing, the language option's text is not rebuilt; the stored
		/// value is used by the next UpdateValue, for example from OnLanguageChanged.
		/// </summary>
		public void SetValue(object value, IArgumentCommand command)
		{
			this.command = command;
			this.value = value;

			if(command.OptionId == StringId.InstructionsLanguage && GameStateBase.ChangingCulture) {
				return;
			}

			UpdateValue();
		}

		/// <summary>
		/// Stretches the cell over its parent and adds a child TextMeshPro label that fills it,
		/// right-aligned and auto-sized up to 36. The text itself is set later by UpdateValue.
		/// </summary>
		public void Setup(object value, IArgumentCommand command, RadioButton radioButton)
		{
			this.command = command;
			this.value = value;

			name = "Cell " + value;

			var rectTransform = gameObject.AddComponent<RectTransform>();
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMin = new Vector2(0, 0);
			rectTransform.anchorMax = new Vector2(1, 1);
			rectTransform.offsetMin = new Vector2(0, 0);
			rectTransform.offsetMax = new Vector2(0, 0);

			var headingObject = new GameObject();
			var labelText = headingObject.AddComponent<TMPro.TextMeshProUGUI>();
			labelText.name = "Option " + value;
			labelText.font = Fonts.Instance.DefaultTitleTMPFont;
			labelText.fontSize = 36;
			labelText.fontSizeMax = 36;
			labelText.enableAutoSizing = true;

			labelText.transform.SetParent(transform, false);
			labelText.color = MenuControlBase.HIGHLIGHTED_FONT_COLOR;
			labelText.OverflowMode = TMPro.TextOverflowModes.Overflow;
			labelText.alignment = TMPro.TextAlignmentOptions.Right;
			labelText.transform.localScale = Vector3.one;
			labelText.raycastTarget = false;

			var labelTransform = headingObject.GetComponent<RectTransform>();
			labelTransform.pivot = new Vector2(0.5f, 0.5f);

			labelTransform.anchorMin = new Vector2(0, 0);
			labelTransform.anchorMax = new Vector2(1, 1);
			labelTransform.offsetMin = new Vector2(0, 0);
			labelTransform.offsetMax = new Vector2(0, 0);

			this.option = labelText;
		}

		public void OnLanguageChanged()
		{
			// The text is cleared first so that, if UpdateValue returns early for lack of a menu,
			// no old-language text remains.
			option.text = String.Empty;
			UpdateValue();
		}

		public void SetAlpha(float opacity)
		{
			option.alpha = opacity;
		}

		public void OnClick()
		{
			// In Disabled or ReadOnly state, the index is first moved to this cell's value before
			// Execute. The match uses == on object, which compares references.
			if(command.GetCommandState() == CommandState.Disabled || command.GetCommandState() == CommandState.ReadOnly) {
				for(var i = 0; i < command.Options.Length; i++) {
					if(command.Options[i] == value) {
						command.SelectedIndex = i;
						break;
					}
				}
			}
			this.command.Execute();
		}

		public void OnHover(bool isOver)
		{
			if(MouseManager.Instance.IsActive) {
				if(command.GetCommandState() == CommandState.Disabled || command.GetCommandState() == CommandState.ReadOnly) {
					isHovered = isOver;
					// Selects the menu entry whose inner command is this cell's command, so
					// SetMenu must have run before hovering.
					for(var i = 0; i < menu.Options.Length; i++) {
						if(menu.Options[i].InnerCommand == command) {
							menu.SelectedOptionsIndex = i;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Projects the hit target's centre to screen space through the brand camera and shifts it
		/// right by sizeDelta.x / 200, e.g. 1.5 pixels for a width of 300, then returns the sign of
		/// the mouse's offset from it. It relies on hitTarget, which UpdateValue creates only in
		/// portrait mode when the state is not Default.
		/// </summary>
		public int GetDirectionFrom(Vector3 mousePosition)
		{
			if(brandCamera == null) {
				Camera camera = null;
				for(int i = 0; i < Camera.allCamerasCount; i++) {
					if(Camera.allCameras[i].name.Contains("Brand")) {
						camera = Camera.allCameras[i];
						break;
					}
				}
				brandCamera = camera;
			}

			var rect = hitTarget.GetComponent<RectTransform>();
			var localMousePosition = RectTransformUtility.WorldToScreenPoint(brandCamera, rect.transform.TransformPoint(rect.rect.center));
			localMousePosition.x += rect.sizeDelta.x / 200;
			return (int)Mathf.Sign(mousePosition.x - localMousePosition.x);
		}

		void UpdateValue()
		{
			if(menu == null) {
				return;
			}
			var value = this.value;
			StringId stringId;
			// Values that map to a StringId are passed to Localize as that id rather than as the
			// raw object.
			if(StringIdHelper.TryGetStringId(value, out stringId)) {
				value = stringId;
			}

			// In Default state the option text is plain; any other state wraps it in left and
			// right arrow sprites, using the selected arrows with spaces in portrait mode.
			if(command.GetCommandState() == CommandState.Default) {
				option.text = Strings.Localize(command.OptionId, new object[] { value, menu.PlatformInputType, menu.PlatformSystemType });
			} else {
				if(LayoutManager.Instance.IsInPortraitMode()) {
					option.text = "<sprite=\"PlatformButtons\" name=\"arrow_left_selected\"/> " + Strings.Localize(command.OptionId, new object[] { value, menu.PlatformInputType, menu.PlatformSystemType }) + " <sprite=\"PlatformButtons\" name=\"arrow_right_selected\"/>";
					// Forcing the mesh update makes preferredWidth reflect the text just assigned,
					// before it sizes the hit target.
					option.ForceMeshUpdate();
					var minWidth = option.minWidth;

					var flexibleWidth = option.flexibleWidth;
					var preferredWidth = option.preferredWidth;

					var outlineWidth = option.outlineWidth;

					// The hit target is built once, anchored to the right edge with a right pivot
					// so it grows leftward over the right-aligned text, and made fully transparent
					// at once.
					if(hitTarget == null) {
						var hitTargetGO = new GameObject();
						hitTargetGO.name = "HitTarget";
						hitTargetGO.transform.SetParent(transform);
						hitTargetGO.transform.localScale = Vector3.one;
						var image = hitTargetGO.AddComponent<Image>();
						image.CrossFadeAlpha(0, 0, true);
						hitTarget = image;
						var hitTransform = hitTarget.GetComponent<RectTransform>();
						hitTransform.pivot = new Vector2(1, 0.5f);
						hitTransform.anchorMin = new Vector2(1, 0);
						hitTransform.anchorMax = new Vector2(1, 1);
						hitTransform.offsetMin = new Vector2(0, 0);
						hitTransform.offsetMax = new Vector2(0, 0);
					}
					// Width follows the text's preferred width; with a PortraitMenuScale of 1.5
					// the height would be 32 * 2 * 1.5 = 96.
					hitTarget.GetComponent<RectTransform>().sizeDelta = new Vector2(preferredWidth, ButtonHeight.y * 2 * Constants.PortraitMenuScale);
				} else {
					option.text = "<sprite=\"PlatformButtons\" name=\"arrow_left\"/>" + Strings.Localize(command.OptionId, new object[] { value, menu.PlatformInputType, menu.PlatformSystemType }) + "<sprite=\"PlatformButtons\" name=\"arrow_right\"/>";
				}
			}
		}
	}
}
