/*
 * Presents an unlocked avatar. On initialize it fires confetti, fills the title and description
 * labels, plays a sound and starts AnimateInAvatar. After a short delay, that coroutine spawns the
 * dancing avatar under the Game object and scales it and two icons up from zero.
 * SoftDestroyChildren undoes this by destroying the spawned avatar and stopping the tweens on each
 * animated transform before the base cleanup.
 */
using Bellalin.Common.Models;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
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
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Bellalin.Common.Models.Lobby;

namespace Bellalin.Unity.Assets.Games.States {
	public class AvatarUnlockedMenuView : ViewBase<AvatarUnlockedMenu> {
		[Header("Links")]
		public GameObject DancingAvatarView;

		public GameObject Icon1;
		public GameObject Icon2;
		public Image Pedestal;
        public TMP_Text Title;
        public TMP_Text Description;
        private GameObject dancingAvatarView;

        public void Update() {
			// A touch is added back to the TouchController as RotateCamera input, not sent to the
			// data context.
			if (TouchController.Instance.PointsOfLastContact.Count > 0) {
				TouchController.Instance.AddInput(TouchController.Instance, ActionType.RotateCamera);
			}
		}

		public override void SoftDestroyChildren() {
			if (this.dancingAvatarView != null) {
				Destroy(this.dancingAvatarView);
			}

			// DOKill(false) stops tweens without jumping them to their end values.
			this.transform.DOKill(false);
			this.transform.FindChild("Header").DOKill(false);
			this.transform.FindChild("Pedestal").DOKill(false);
			this.transform.FindChild("Banner").DOKill(false);
			this.Icon1.transform.DOKill(false);
			this.Icon2.transform.DOKill(false);
			// Destroy only takes effect at the end of the frame, so the transform can still be
			// reached here.
			if (this.dancingAvatarView != null) {
				this.dancingAvatarView.transform.DOKill(false);
			}

			base.SoftDestroyChildren();
		}

		protected override void OnInitialize() {
            ConfettiMachine.FireConfettiFromBottomCorners();
            this.Title.text = Assets.Resources.Strings.Localize(this.DataContext.Description);
            this.Description.text = Assets.Resources.Strings.Localize(this.DataContext.AvatarName);
            GameView.SoundPlayer.Play(SoundEffect.BananaAppears);

			this.StartCoroutine(this.AnimateInAvatar());
		}

		private IEnumerator AnimateInAvatar() {
			yield return new WaitForSeconds(0.3f);

			// The view may have been torn down during the 0.3 s wait; if so, nothing is spawned.
			if (!this.IsDestroyed) {
				this.Icon1.gameObject.SetActive(true);
				this.Icon2.gameObject.SetActive(true);
				this.Icon1.transform.localScale = Vector3.zero;
				this.Icon2.transform.localScale = Vector3.zero;

                Transform gameRoot = GameObject.Find("Game").transform;
				GameObject playerView =
					ViewFactory.Create<DancingAvatar, Simulations.DancingAvatarView>(
						this.DataContext.DancingAvatar,
						this.DancingAvatarView,
						gameRoot);
				playerView.name = "UnlockedPlayer" + this.DataContext.DancingAvatar.CharacterIndex;
				playerView.transform.localPosition = new Vector3(0.0f, -0.120f, 0.0f);
				this.dancingAvatarView = playerView;
				this.dancingAvatarView.transform.localScale = Vector3.zero;

				// Moves the avatar and its children to the AboveBoards sort layer.
				GameObjectPlus.SetSortLayerRecursively(playerView, "AboveBoards", updateCanvas: false);

				// The avatar pops in over 0.5 s and the icons over 0.75 s; OutBack overshoots 1.0
				// before settling.
				this.dancingAvatarView.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);
				this.Icon1.transform.DOScale(1.0f, 0.750f).SetEase(Ease.OutBack);
				this.Icon2.transform.DOScale(1.0f, 0.750f).SetEase(Ease.OutBack);
			}
		}
    }
}
