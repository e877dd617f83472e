/*
 * Shows the current avatar's sprite at the bottom-right of the main camera view and slides it off
 * to the right or back in. In portrait mode OnInitialize deactivates the object; otherwise it
 * picks the sprite, scales it to 0.6 and stores its resting position and slide distance. Show and
 * Hide start a slide of about a quarter second only when the hidden flag changes, so repeated
 * calls do nothing.
 */
using System;
using System.Collections;
using Bellalin.Common.Models.Games;
using Bellalin.Unity.Assets.Layout;
using UnityEngine;

namespace Bellalin.Unity.Assets.UI.ModernUI
{
	public class TitleAvatarView : ViewBase<Game>
	{
		SpriteRenderer sprite;
		Vector3 position;
		bool isHidden;
		float width;

		public Sprite[] Sprites;

		public TitleAvatarView()
		{
		}

		public void Show()
		{
			if(sprite != null && gameObject.activeSelf && isHidden) {
				StartCoroutine(SlideIn());
				isHidden = false;
			}
		}

		public void Hide()
		{
			if(sprite != null && gameObject.activeSelf && !isHidden) {
				StartCoroutine(SlideOut());
				isHidden = true;
			}
		}

		IEnumerator SlideOut()
		{
			transform.localPosition = position;
			var delta = new Vector3(width, 0, 0);
			// i advances by four times the frame time, so the slide finishes in about 0.25 s, and
			// the last line snaps to the exact end position.
			for(var i = 0f; i < 1f; i += Time.deltaTime * 4) {
				transform.localPosition = position + delta * i;
				yield return null;
			}
			transform.localPosition = position + delta;
		}

		IEnumerator SlideIn()
		{
			var delta = new Vector3(width, 0, 0);
			transform.localPosition = position + delta;
			for(var i = 0f; i < 1f; i += Time.deltaTime * 4) {
				transform.localPosition = position + delta * (1f - i);
				yield return null;
			}
			transform.localPosition = position;
		}

		protected override void OnInitialize()
		{
			if(LayoutManager.Instance.IsInPortraitMode()) {
				gameObject.SetActive(false);
				return;
			}

			sprite = GetComponent<SpriteRenderer>();
			if(sprite != null) {
				sprite.sprite = GetSprite();

				var objectScale = 60f / 100f;
				var scale = objectScale;

				float spriteWidth = 1141;
				float spriteHeight = 953;

				var actualWidth = spriteWidth * scale;
				var actualHeight = spriteHeight * scale;

				var size = Camera.main.orthographicSize;
				var right = Camera.main.aspect * size;

				transform.localScale = new Vector3(scale, scale, 1);
				// With the fixed 1141 x 953 size at 0.6, the sprite is placed 684.6 / 200 = 3.423
				// left of the camera's right edge and 571.8 / 200 = 2.859 above its bottom. This
				// is half of the 6.846 slide width stored below.
				this.transform.localPosition = this.position = new Vector3(right - actualWidth / 200, -size + actualHeight / 200, this.transform.localPosition.z);
				width = actualWidth / 100;
				isHidden = false;
			}
		}

		Sprite GetSprite()
		{
			var key = DataContext.CurrentAvatar.ToString().ToLowerInvariant();
			// The first sprite whose lower-cased name contains the avatar name wins; if none
			// matches, an ArgumentException carrying the key is thrown.
			for(int i = 0; i < Sprites.Length; i++) {
				var spriteName = Sprites[i].name.ToLowerInvariant();
				if(spriteName.Contains(key)) {
					return Sprites[i];
				}
			}
			throw new ArgumentException(key);
		}
	}
}
