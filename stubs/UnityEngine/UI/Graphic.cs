// Stand-in for UnityEngine.UI (Unity is not on this machine): the base of drawn UI elements. Nothing
// is drawn; color, raycast flag and the renderer's alpha are plain values to be read back.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		int fadeVersion;

		public virtual Color color { get; set; } = Color.white;

		/// <summary>Whether the element takes pointer events.</summary>
		public virtual bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform
		{
			get { return this.GetComponent<RectTransform>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return this.GetComponent<CanvasRenderer>(); }
		}

		/// <summary>
		/// Fades the renderer's alpha (not color) to alpha over duration seconds; at once when the duration
		/// is 0 or the element is not active. A later fade replaces a running one.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			this.fadeVersion++;
			if (duration <= 0 || !this.isActiveAndEnabled)
			{
				this.canvasRenderer.SetAlpha(alpha);
				return;
			}

			this.StartCoroutine(this.FadeAlpha(this.fadeVersion, this.canvasRenderer.GetAlpha(), alpha, duration));
		}

		IEnumerator FadeAlpha(int version, float from, float to, float duration)
		{
			for (float elapsed = 0; version == this.fadeVersion && elapsed < duration; elapsed += Time.deltaTime)
			{
				this.canvasRenderer.SetAlpha(from + (to - from) * (elapsed / duration));
				yield return null;
			}

			if (version == this.fadeVersion)
			{
				this.canvasRenderer.SetAlpha(to);
			}
		}
	}
}
