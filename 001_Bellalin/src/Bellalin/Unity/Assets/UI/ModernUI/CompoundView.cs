/*
 * Presents one CompoundCommand menu entry as two RadioButton children, each bound to its own
 * AnimatedCommand wrapper around Command1 or Command2. OnInitialize must run first, since it
 * builds the children that Setup, Update and the platform properties forward to. Each frame Update
 * copies the outer wrapper's opacity and x offset onto both inner wrappers. It also hides a child
 * whose command is Hidden and passes IsSelected down to both.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    internal class CompoundView : ViewBase<AnimatedCommand>, IMenuControl
    {
        private RadioButton control1;
        private RadioButton control2;
        private AnimatedCommand command1;
        private AnimatedCommand command2;
        private CompoundCommand compoundCommand;
        private MenuGameStateBase menu;

        public bool IsSelected { get; set; }
        public Vector3 Dimensions { get; set; }
        public float Padding => 16;
        public IconId Icon => IconId.None;
        /// <summary>
        /// Reads and writes control1 only; control2 keeps its own platform values.
        /// </summary>
        public PlatformType PlatformInputType
        {
            get { return control1.PlatformInputType; }
            set { control1.PlatformInputType = value; }
        }
        public PlatformServicesType PlatformSystemType
        {
            get { return control1.PlatformSystemType; }
            set { control1.PlatformSystemType = value; }
        }

        /// <summary>
        /// Stores the menu that SelectOption searches; both children get the same position and
        /// width, and the compound's height is one font size.
        /// </summary>
        public void Setup(MenuGameStateBase menu, float x, float y, float width)
        {
            this.menu = menu;
            control1.Setup(menu, x, y, width);
            control2.Setup(menu, x, y, width);
            Dimensions = new Vector3(width, Layout.Constants.FontSize);
        }
        public void Update()
        {
            command1.Opacity = DataContext.Opacity;
            command1.XOffset = DataContext.XOffset;

            command2.Opacity = DataContext.Opacity;
            command2.XOffset = DataContext.XOffset;

            control1.gameObject.SetActive(compoundCommand.Command1.GetCommandState() != CommandState.Hidden);
            control2.gameObject.SetActive(compoundCommand.Command2.GetCommandState() != CommandState.Hidden);

            control1.IsSelected = IsSelected;
            control2.IsSelected = IsSelected;
	    }

        public void SelectOption()
	    {
	        // Selects the first option equal to this view's DataContext; if none matches, the
	        // menu's selection stays unchanged.
	        for (int i = 0; i < menu.Options.Length; i++)
	        {
	            if (menu.Options[i] == DataContext)
	            {
	                menu.SelectedOptionsIndex = i;
	                break;
                }
	        }
	    }

        /// <summary>
        /// Does nothing, so a language change does not refresh the child RadioButtons from here.
        /// </summary>
        public void OnLanguageChanged()
        {
        }
        protected override void OnInitialize()
        {
            name = "CompoundControl";
            // Throws InvalidCastException unless the inner command is a CompoundCommand.
            compoundCommand = (CompoundCommand)DataContext.InnerCommand;

            var rect = gameObject.AddComponent<RectTransform>();
            rect.pivot = new Vector2(0.5f, 0.5f);
            // Anchors spanning 0..1 with zero offsets stretch the control to fill its parent.
            rect.anchorMin = new Vector2(0f, 0);
            rect.anchorMax = new Vector2(1f, 1f);
            rect.offsetMin = new Vector2(0f, 0f);
            rect.offsetMax = new Vector2(0, 0);

            var subcontrolObj1 = new GameObject();
            subcontrolObj1.transform.SetParent(transform, false);
            subcontrolObj1.transform.localScale = Vector3.one;
            var subControl1 = subcontrolObj1.AddComponent<RadioButton>();
            command1 = new AnimatedCommand(compoundCommand.Command1);
            subControl1.Initialize(command1);
            subControl1.Parent = this;
            control1 = subControl1;

            var subcontrolObj2 = new GameObject();
            subcontrolObj2.transform.SetParent(transform, false);
            subcontrolObj2.transform.localScale = Vector3.one;
            var subControl2 = subcontrolObj2.AddComponent<RadioButton>();
            command2 = new AnimatedCommand(compoundCommand.Command2);
            subControl2.Initialize(command2);
            subControl2.Parent = this;
            control2 = subControl2;

            // Applies the same Hidden rule as Update, so a hidden child is not shown before the
            // first Update.
            control1.gameObject.SetActive(compoundCommand.Command1.GetCommandState() != CommandState.Hidden);
            control2.gameObject.SetActive(compoundCommand.Command2.GetCommandState() != CommandState.Hidden);
        }

        /// <summary>
        /// Explicit interface member that forwards to ViewBase's Initialize.
        /// </summary>
        void  IMenuControl.Initialize(object dataContext)
        {
            Initialize(dataContext);
        }
    }
}
