using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	/// <summary>
	/// Base for a label row of a menu (such as the title) that is not bound to a command. Setup
	/// remembers the menu, sizes the row from Height and lays out its RectTransform; Update lets
	/// the label follow the menu once it has one.
	/// </summary>
	public abstract class TumbleLabel : MonoBehaviour, IMenuControl
	{
		public bool IsSelected { get; set; }
		public PlatformType PlatformInputType { get; set; }
		public PlatformServicesType PlatformSystemType { get; set; }
		public Vector3 Dimensions { get; private set; }
		public IconId Icon { get { return IconId.None; } }

		public virtual float Padding {
			get {
				return MenuControlBase.DefaultPadding;
			}
		}

		protected MenuGameStateBase Menu { get; private set; }

		/// <summary>
		/// Height of the row.
		/// </summary>
		protected abstract float Height { get; }

		/// <summary>
		/// Vertical shift of the row from the position that Setup is given.
		/// </summary>
		protected virtual float Offset {
			get {
				return 0;
			}
		}

		public void Update()
		{
			// Nothing to follow before Setup has supplied the menu.
			if(Menu == null) {
				return;
			}

			this.OnUpdate();
		}

		/// <summary>
		/// A label has no data context of its own; it reads the menu given to Setup.
		/// </summary>
		public void Initialize(object dataContext)
		{
		}

		public void Setup(MenuGameStateBase menu, float x, float y, float width)
		{
			this.Menu = menu;
			this.Dimensions = new Vector3(width, this.Height);

			var rectTransform = this.gameObject.GetComponent<RectTransform>();
			if(rectTransform == null) {
				rectTransform = this.gameObject.AddComponent<RectTransform>();
			}

			this.SetupTransform(rectTransform, x, y + this.Offset, width, this.Height);
			this.OnSetPosition();
		}

		public void SelectOption()
		{
		}

		public virtual void OnLanguageChanged()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		/// <summary>
		/// Called at the end of each Setup, once Menu and Dimensions are set.
		/// </summary>
		protected abstract void OnSetPosition();

		/// <summary>
		/// Places the row: by default top-centre anchored, with its top edge at y.
		/// </summary>
		protected virtual void SetupTransform(RectTransform rectTransform, float x, float y, float width, float height)
		{
			rectTransform.pivot = new Vector2(0.5f, 1);
			rectTransform.anchorMin = new Vector2(0.5f, 1);
			rectTransform.anchorMax = new Vector2(0.5f, 1);
			rectTransform.offsetMin = new Vector2(x - width / 2, y - height);
			rectTransform.offsetMax = new Vector2(x + width / 2, y);
		}
	}
}
