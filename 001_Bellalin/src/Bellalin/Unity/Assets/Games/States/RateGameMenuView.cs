/*
 * Rating prompt that localizes its title, description and two button labels and moves itself to
 * the top of its sibling order. It registers the close and rate buttons with ChallengesView, and
 * SoftDestroy unregisters the same buttons.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Resources;
using DG.Tweening;
using TMPro;

namespace Bellalin.Unity.Assets.Games.States
{
    public class RateGameMenuView : ViewBase<RateGameMenu>
    {
        public TMP_Text TitleText;

        public TMP_Text DescriptionText;

        public TMP_Text RateButtonText;

        public TMP_Text CloseButtonText;

        public RateGameMenuView()
        {
        }

        public override void SoftDestroyChildren()
        {
            base.SoftDestroyChildren();
            // Tweens on this transform are killed after the base cleanup, without being completed.
            base.transform.DOKill(false);
        }

        public override void SoftDestroy()
        {
            base.SoftDestroy();
            // Must pass the same parent objects that OnInitialize registered.
            ChallengesView.UnregisterButtons(new UnityEngine.GameObject[] { this.CloseButtonText.transform.parent.gameObject, this.RateButtonText.transform.parent.gameObject });
        }

        protected override void OnInitialize()
        {
            this.TitleText.text = Strings.Localize(StringId.QRateUs, new object[0]);
            this.DescriptionText.text = Strings.Localize(StringId.MRateUs, new object[0]);
            this.RateButtonText.text = Strings.Localize(StringId.OkayToRate, new object[0]);
            this.CloseButtonText.text = Strings.Localize(StringId.NoThanks, new object[0]);
            // In Unity UI the last sibling draws after its siblings, which puts the prompt on top.
            base.GetComponent<UnityEngine.RectTransform>().SetAsLastSibling();
            // Buttons and actions pair by array position: the close button's parent sends MenuUI1
            // and the rate button's parent sends PuzzleUI0.
            ChallengesView.RegisterButtons(new UnityEngine.GameObject[] { this.CloseButtonText.transform.parent.gameObject, this.RateButtonText.transform.parent.gameObject }, new ActionType[] { ActionType.MenuUI1, ActionType.PuzzleUI0 });
            // The tracker may be absent, in which case no event is recorded.
            if (PlatformServicesView.Instance.EventTracker != null)
            {
                PlatformServicesView.Instance.EventTracker.FriendsKeyGenerated();
            }
        }
    }
}
