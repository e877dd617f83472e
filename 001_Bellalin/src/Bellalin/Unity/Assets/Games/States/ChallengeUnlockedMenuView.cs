/*
 * Presents a newly unlocked challenge. OnInitialize loads the challenge's three icon sprites,
 * localizes the title and XP label, creates a pooled player profile view at the spot of
 * ProfileContainer, and starts AnimateXpLabel. That coroutine counts the XP label down to zero
 * while feeding the same amount into the profile progress, fades the label out, then fades the
 * original text back in. SoftDestroyChildren releases the profile and stops the tweens on the Info
 * children and flowers.
 */
using Bellalin.Common.Models;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Sounds;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.Particles;
using Bellalin.Unity.Assets.Simulations;
using Bellalin.Unity.Assets.Sounds;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Bellalin.Unity.Assets.Games.States {
	public class ChallengeUnlockedMenuView : ViewBase<ChallengeUnlockedMenu> {
		[Header("Prefabs")]
		public GameObject ProfilePrefab;
        [Header("Links")]
		public Image ChallengeBackground1;
		public Image ChallengeBackground2;
		public Image ChallengeForeground;

        public Image Flower1;
		public Image Flower2;
		public Image Pedestal;
		public TMP_Text XpText;
        public TMP_Text Title;
        public Transform ProfileContainer;
		private PlayerProfileView profile;

		public override void SoftDestroyChildren() {
			// Cleared after release so that a second call does not release the profile again.
			if (this.profile != null) {
				this.profile.SoftDestroy();
				this.profile = null;
			}

			this.transform.DOKill(false);

			Transform info = this.transform.FindChild("Info");
			info.FindChild("ChallengeContainer").DOKill(false);
			info.FindChild("Pedestal").DOKill(false);
			this.Flower1.transform.DOKill(false);
			this.Flower2.transform.DOKill(false);

            base.SoftDestroyChildren();
		}

		public void Update() {
			if (TouchController.Instance.PointsOfLastContact.Count > 0) {
				TouchController.Instance.AddInput(TouchController.Instance, ActionType.RotateCamera);
			}
		}

		protected override void OnInitialize() {
            // Horizontal size applied to the profile's RectTransform.
            const int ProfileSize = 462;

            this.Title.text = Assets.Resources.Strings.Localize(this.DataContext.ChallengeDescription.StringId, this.DataContext.ChallengeDescription.Arguments);
            this.ChallengeBackground1.sprite = ResourceLoader.ResourcesLoad<Sprite>(ChallengeFactory.GetImageFilePath(this.DataContext.Challenge.IconBackgroundBigTexture), "ChallengeUnlockedMenuView", false);
            this.ChallengeBackground2.sprite = ResourceLoader.ResourcesLoad<Sprite>(ChallengeFactory.GetImageFilePath(this.DataContext.Challenge.IconForegroudSmallTexture), "ChallengeUnlockedMenuView", false);
            this.ChallengeForeground.sprite = ResourceLoader.ResourcesLoad<Sprite>(ChallengeFactory.GetImageFilePath(this.DataContext.Challenge.IconForegroundTexture), "ChallengeUnlockedMenuView", false);
            this.XpText.text = Assets.Resources.Strings.Localize(Common.Models.Resources.StringId.AND_XP_SUFFIX, this.DataContext.Challenge.Xp);

			PlayerProfileView playerProfile =
							ViewFactory.CreateFromPool<ILobbySlot, PlayerProfileView>(
								new ProfileHolder(this.DataContext.Profile, Game.Settings),
								this.ProfilePrefab, ViewType.PlayerProfileView, this.ProfileContainer.parent).GetComponent<PlayerProfileView>();
			playerProfile.transform.localPosition = new Vector3(350, -300);
			// The profile takes ProfileContainer's local position under the same parent, and the
			// container itself is then hidden.
			playerProfile.transform.localPosition = this.ProfileContainer.localPosition;
			var playerRectTransform = playerProfile.GetComponent<RectTransform>();
			playerRectTransform.pivot = new Vector2(0.5f, 0.5f);
			playerRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ProfileSize);
			this.profile = playerProfile;
			this.ProfileContainer.gameObject.SetActive(false);

			GameView.SoundPlayer.Play(SoundEffect.BananaAppears);
			ConfettiMachine.FireConfettiFromBottomCorners();
			this.StartCoroutine(this.AnimateXpLabel(this.XpText, this.DataContext));
		}

		private IEnumerator AnimateXpLabel(TMP_Text xpLabel, ChallengeUnlockedMenu viewModel) {
			yield return new WaitForSeconds(1.5f);

			int xp = viewModel.Challenge.Xp;
			float startXp = xp;

			string originalText = xpLabel.text;

			// Runs for about one second. The deltas sum to the starting XP minus what is left, and
			// the call after the loop adds that remainder, so Progress receives exactly
			// Challenge.Xp. Example: with Xp 100, t of 0.5 gives newXp 50; if xp was 60, the delta
			// is 10.
			for (float t = 0; t < 1; t += Time.deltaTime) {
				var newXp = (int) Mathf.Lerp(startXp, 0, t);
				var deltaXp = xp - newXp;
                xp = newXp;

                xpLabel.text = Assets.Resources.Strings.Localize(Common.Models.Resources.StringId.AND_XP_SUFFIX, xp);
				viewModel.Progress.AnimateExperience(deltaXp);
				yield return null;
			}

			viewModel.Progress.AnimateExperience(xp);
			xp = 0;

			xpLabel.text = Assets.Resources.Strings.Localize(Common.Models.Resources.StringId.AND_XP_SUFFIX, xp);

			Color color = xpLabel.color;

			// Fades the label out over about half a second, since t advances at twice the frame
			// time.
			for (float t = 0; t < 1; t += Time.deltaTime * 2) {
				color.a = 1.0f - t;
				xpLabel.color = color;

				yield return null;
			}

			color.a = 0;
			xpLabel.color = color;

			yield return new WaitForSeconds(0.4f);

			// Restores the text from before the countdown while the label is invisible.
			xpLabel.text = originalText;

			color = Color.white;
			color.a = 0;

			// As it fades back in, the label slides from 20 units right of its saved position and
			// ends exactly on that position.
			Vector3 offset = new Vector3(20, 0);
			Vector3 position = xpLabel.transform.localPosition;

			for (float t = 0; t < 1; t += Time.deltaTime * 2) {
				color.a = t;
				xpLabel.color = color;
				xpLabel.transform.localPosition = position + offset * (1 - t);

				yield return null;
			}

			color.a = 1;
			xpLabel.color = color;
			xpLabel.transform.localPosition = position;
		}
	}
}
