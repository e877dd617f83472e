/*
 * Standard menu row. On initialization it adds a Unity Button wired to OnClick, attaches an
 * IAPButton when the wrapped command is a PurchaseCommand, and creates a LabelMenuOption for the
 * command's text. Dynamic commands supply an icon and a description whose IsDirty flag makes
 * OnUpdate rebuild the label; a language change rebuilds it too. Each frame the label copies the
 * command's opacity and the row's selection state, and SoftDestroy detaches the click listener
 * added at initialization.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Resources;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Bellalin.Unity.Assets.Layout;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
    internal class MenuOption : MenuControlBase
    {
        private float timer;
        private IStringDescription description;
        public static readonly Color SelectedFontColor = Color.black;
        public static readonly Color NormalFontColor = Color.white;
        private CommandState currentState;

        /// <summary>
        /// Title rows use three times the base padding in portrait and a fixed 8 in landscape;
        /// other rows keep the base value.
        /// </summary>
        public override float Padding
        {
            get
            {
                if (base.DataContext.IsTitleCommand)
                {
                    if (LayoutManager.Instance.IsInPortraitMode())
                    {
                        return base.Padding *3;
                    }
                    else
                    {
                        return 8f; 
                    }
                }

                return base.Padding;
            }
        }

        /// <summary>
        /// Title rows get no cursor overlay.
        /// </summary>
        protected override bool ShouldHaveCursor => base.DataContext.IsTitleCommand == false;

        public override void OnLanguageChanged()
        {
            this.Refresh();
        }

        /// <summary>
        /// Removes the OnClick listener added in OnInitialize, after the base teardown has run.
        /// </summary>
        public override void SoftDestroy()
        {
            base.SoftDestroy();
            // remove delegate on Click
            var button = this.gameObject.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.RemoveListener(OnClick);
            }
        }

        private LabelMenuOption label;

        /// <summary>
        /// Sizes the label to the full row dimensions computed in Setup; rows without a label skip
        /// this.
        /// </summary>
        protected override void OnSetPosition()
        {
            if (label != null)
            {
                label.SetDimensions(Dimensions.x, Dimensions.y);
            }
        }

        protected override void OnUpdate()
        {
            // The flag is cleared after refreshing, so each change rebuilds the label once rather
            // than every frame.
            if (description != null && description.IsDirty)
            {
                Refresh();
                this.description.IsDirty = false;
            }

            if (label != null)
            {
                label.Opacity = DataContext.Opacity;
                // A title label shows as selected only once its opacity reaches 0.8; other rows
                // follow IsSelected directly.
                label.IsSelected = (IsSelected && (!DataContext.IsTitleCommand || DataContext.Opacity >= 0.8f));
            }
        }

        protected override void OnInitialize()
        {
            var command = this.DataContext;

            currentState = DataContext.GetCommandState();
            var renderer = this.gameObject.AddComponent<CanvasRenderer>();

            // Only commands implementing IDynamnicCommand provide an icon and a description to
            // watch for changes.
            var secondInnerCommand = command.InnerCommand as IDynamnicCommand;
            if (secondInnerCommand != null)
            {
                this.Icon = secondInnerCommand.Icon;
                this.description = secondInnerCommand.Description;
            }

            this.gameObject.name = command.Id.ToString();
            var button = this.gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
            button.onClick.AddListener(this.OnClick);

            // Purchase rows also carry an IAPButton for the command's product id. The completion
            // and failure events are created here before their listeners forward the outcome to
            // the command.
            var purchaseCommand = this.DataContext.InnerCommand as PurchaseCommand;
            if (purchaseCommand != null)
            {
                var iapButton = this.gameObject.AddComponent<IAPButton>();
                iapButton.SetProductId(purchaseCommand.ProductId);
                iapButton.onPurchaseComplete = new IAPButton.OnPurchaseCompletedEvent();
                iapButton.onPurchaseComplete.AddListener((Product product) =>
                {
                    purchaseCommand.OnPurchaseSucceeded();
                });
                iapButton.onPurchaseFailed = new IAPButton.OnPurchaseFailedEvent();
                iapButton.onPurchaseFailed.AddListener((product, reason) =>
                {
                    purchaseCommand.OnPurchaseFailed();
                });
            }

            // Remove_Ads rows get no label. The null check keeps a repeated initialization from
            // adding another LabelMenuOption.
            if(command.Id != Bellalin.Common.Models.Resources.StringId.Remove_Ads && this.label == null)
            {
                label = this.gameObject.AddComponent<LabelMenuOption>();

                label.Setup(5, DataContext.IsTitleCommand, DataContext.InnerCommand, this.PlatformInputType, this.PlatformSystemType);
            }

            // Shifts the row horizontally by the command's XOffset, leaving y at zero.
            var offset = new Vector3(DataContext.XOffset, 0);
            this.transform.localPosition = offset;
        }

        private string IconToName(IconId iconId)
        {
            switch (iconId)
            {
                case IconId.FacebookIcon:
                    return "Facebook";
                case IconId.TwitterIcon:
                    return "Twitter";
                case IconId.PaperClipIcon:
                    return "PaperClip";
                default:
                    throw new ArgumentException("IconId");
            }
        }

        /// <summary>
        /// Rebuilds the label text for the current platform input and service types; rows without a
        /// label are skipped.
        /// </summary>
        private void Refresh()
        {
            if (label != null)
            {
                label.Refresh(this.DataContext.InnerCommand, this.PlatformInputType, this.PlatformSystemType);
            }
        }
    }
}
