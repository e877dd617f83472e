/*
 * Announces the maximum-modifiers unlock. On initialization it fills a localized title and
 * description, sets the fixed max-modifiers icon, places a pooled player profile at the
 * placeholder container, plays a sound and fires confetti. Each frame, a touch release becomes
 * PuzzleUI0 input. SoftDestroyChildren soft-destroys the profile and kills tweens on this view and
 * its Info children before the base cleanup.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sounds;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Particles;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.Simulations;
using Bellalin.Unity.Assets.UI.ModernUI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Games.States
{
    public class MaxModifierUnlockedView : ViewBase<MaxModifiersUnlockedMenu>
    {
        [Header("Prefabs")]
        public GameObject ProfilePrefab;

        [Header("Links")]
        public Image ModifierIcon;

        public Image Flower1;

        public Image Flower2;

        public Image Pedestal;

        public TMP_Text Description;

        public TMP_Text Title;

        public Transform ProfileContainer;

        /// <summary>
        /// Profile taken from the pool in OnInitialize and cleared in SoftDestroyChildren, so
        /// SoftDestroy is called on it only once.
        /// </summary>
        private PlayerProfileView profile;

        public MaxModifierUnlockedView()
        {
        }

        public override void SoftDestroyChildren()
        {
            if (this.profile != null)
            {
                this.profile.SoftDestroy();
                this.profile = null;
            }
            // Tweens are killed on each animated transform, including both flowers, so none keep
            // running on a view being torn down; passing false stops them without jumping to their
            // end values.
            base.transform.DOKill(false);
            Transform transforms = base.transform.FindChild("Info");
            transforms.FindChild("Message").DOKill(false);
            transforms.FindChild("Pedestal").DOKill(false);
            transforms.FindChild("ModifierContainer").DOKill(false);
            this.Flower1.transform.DOKill(false);
            this.Flower2.transform.DOKill(false);
            base.SoftDestroyChildren();
        }

        public void Update()
        {
            if (TouchController.Instance.PointsOfLastContact.Count > 0)
            {
                TouchController.Instance.AddInput(TouchController.Instance, ActionType.PuzzleUI0);
            }
        }

        protected override void OnInitialize()
        {
            this.Title.text = Strings.Localize(StringId.MaxModifiersUnlockedMessage, new object[0]);
            this.ModifierIcon.sprite = Atlases.Instance.ModifierMaxModifiers;
            this.Description.text = Strings.Localize(base.DataContext.Description.StringId, base.DataContext.Description.Arguments);
            PlayerProfileView profileView = ViewFactory.CreateFromPool<ILobbySlot, PlayerProfileView>(new ProfileHolder(base.DataContext.Profile, Bellalin.Common.Models.Games.Game.Settings), this.ProfilePrefab, ViewType.PlayerProfileView, this.ProfileContainer.parent).GetComponent<PlayerProfileView>();
            // The profile is parented to the placeholder's parent, so copying the placeholder's
            // local position puts it in the same spot.
            profileView.transform.localPosition = this.ProfileContainer.localPosition;
            RectTransform rectTransform = profileView.GetComponent<RectTransform>();
            // Gives the profile a centered pivot and a fixed 462-unit width, after which the
            // placeholder itself is hidden.
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 462f);
            this.profile = profileView;
            this.ProfileContainer.gameObject.SetActive(false);
            GameView.SoundPlayer.Play(SoundEffect.ArrowHighlight1);
            ConfettiMachine.FireConfettiFromBottomCorners();
        }
    }
}
