/*
 * Announces one unlocked configuration modifier. Initialization localizes the title from the
 * modifier, picks its icon through GetPathFor and localizes the description with its arguments. It
 * then places a pooled player profile over a hidden placeholder, plays a sound and fires confetti.
 * Update turns a touch release into PuzzleUI0 input. SoftDestroyChildren soft-destroys the profile
 * and stops the tweens on the view and its Info children before the base cleanup.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Particles;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.Simulations;
using Bellalin.Unity.Assets.UI.ModernUI;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Games.States
{
    public class ModifierUnlockedView : ViewBase<ModifierUnlockedMenu>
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
        /// Pooled profile view held between OnInitialize and SoftDestroyChildren; null when none is
        /// held.
        /// </summary>
        private PlayerProfileView profile;

        public ModifierUnlockedView()
        {
        }

        public override void SoftDestroyChildren()
        {
            if (this.profile != null)
            {
                this.profile.SoftDestroy();
                // Cleared after SoftDestroy so a second teardown call does not soft-destroy it
                // again.
                this.profile = null;
            }
            // DOKill(false) stops tweens without completing them. Each animated transform is
            // stopped separately because a kill targets only tweens on that exact transform.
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
            // Any touch that ended this frame is fed back as PuzzleUI0 through the touch
            // controller.
            if (TouchController.Instance.PointsOfLastContact.Count > 0)
            {
                TouchController.Instance.AddInput(TouchController.Instance, ActionType.PuzzleUI0);
            }
        }

        protected override void OnInitialize()
        {
            // The title uses the modifier's own string id, obtained through StringIdHelper, with
            // no format arguments.
            this.Title.text = Strings.Localize(StringIdHelper.ToStringId(base.DataContext.ConfigurationModifier), new object[0]);
            this.ModifierIcon.sprite = this.GetPathFor(base.DataContext.ConfigurationModifier);
            this.Description.text = Strings.Localize(base.DataContext.Description.StringId, base.DataContext.Description.Arguments);
            // The pooled profile is built from the unlocking profile and the global game settings
            // and parented to the placeholder's parent, so copying the placeholder's local
            // position puts it in the same spot.
            PlayerProfileView profileView = ViewFactory.CreateFromPool<ILobbySlot, PlayerProfileView>(new ProfileHolder(base.DataContext.Profile, Bellalin.Common.Models.Games.Game.Settings), this.ProfilePrefab, ViewType.PlayerProfileView, this.ProfileContainer.parent).GetComponent<PlayerProfileView>();
            profileView.transform.localPosition = this.ProfileContainer.localPosition;
            RectTransform rectTransform = profileView.GetComponent<RectTransform>();
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            // Fixed 462-unit width with a centered pivot; the placeholder is then hidden so only
            // the real profile shows.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 462f);
            this.profile = profileView;
            this.ProfileContainer.gameObject.SetActive(false);
            GameView.SoundPlayer.Play(SoundEffect.ArrowHighlight1);
            ConfettiMachine.FireConfettiFromBottomCorners();
        }

        /// <summary>
        /// Maps each of the eleven listed modifiers to its atlas sprite; for example, RowShift
        /// returns ModifierRowShift. Any other value falls out of the switch and throws an
        /// ArgumentException whose message names the modifier.
        /// </summary>
        private Sprite GetPathFor(ConfigurationModifier configurationModifier)
        {
            switch (configurationModifier)
            {
                case ConfigurationModifier.Wildcards:
                    {
                        return Atlases.Instance.ModifierWildcards;
                    }
                case ConfigurationModifier.ShotBlockers:
                    {
                        return Atlases.Instance.ModifierShotBlockers;
                    }
                case ConfigurationModifier.FloatingBlockers:
                    {
                        return Atlases.Instance.ModifierFloatingBlockers;
                    }
                case ConfigurationModifier.DoubleShot:
                    {
                        return Atlases.Instance.ModifierDoubleShot;
                    }
                case ConfigurationModifier.RepeatedColorLock:
                    {
                        return Atlases.Instance.ModifierRepeatedColorLock;
                    }
                case ConfigurationModifier.Sprouts:
                    {
                        return Atlases.Instance.ModifierSprouts;
                    }
                case ConfigurationModifier.StaggeredBlockLock:
                    {
                        return Atlases.Instance.ModifierStaggeredBlockLock;
                    }
                case ConfigurationModifier.ColumnFlip:
                    {
                        return Atlases.Instance.ModifierColumnFlip;
                    }
                case ConfigurationModifier.SecondShotPassThrough:
                    {
                        return Atlases.Instance.ModifierSecondShotPassThrough;
                    }
                case ConfigurationModifier.NoRepeatedColumns3:
                    {
                        return Atlases.Instance.ModifierNoRepeatedColumns3;
                    }
                case ConfigurationModifier.RowShift:
                    {
                        return Atlases.Instance.ModifierRowShift;
                    }
            }
            throw new ArgumentException(string.Concat("Unable to convert configuration modifier to asset name: ", configurationModifier));
        }
    }
}
