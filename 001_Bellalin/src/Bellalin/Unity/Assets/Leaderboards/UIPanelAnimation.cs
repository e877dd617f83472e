/*
 * Slides and fades a CanvasGroup panel in from one side or out toward the other with DOTween
 * sequences. AnimateIn and AnimateOut first complete any sequence still playing, so each
 * transition starts from the previous one's end state. OnDisable does the same, while
 * KillAnimations stops tweens without completing them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Bellalin.Unity.Assets.Leaderboards
{
	[RequireComponent(typeof(CanvasGroup))]
	public class UIPanelAnimation : MonoBehaviour
	{
		private const Ease FadeInEase = Ease.OutQuart;
		/// <summary>
		/// Horizontal local offset the panel enters from, and the relative distance it travels when
		/// leaving.
		/// </summary>
		private const float MovementFromX = 340f;
		private const Ease MovementInEase = Ease.OutQuart;
		private const Ease MovementOutEase = Ease.InQuart;
		private const Ease FadeOutEase = Ease.InQuart;

		private CanvasGroup canvasGroup;
		private Sequence introSequence;
		private Sequence exitSequence;

		private void Awake()
		{
			transform.localEulerAngles = Vector3.zero;
			canvasGroup = GetComponent<CanvasGroup>();
		}

		/// <summary>
		/// Jumps the panel to x = 340, or -340 when reverse, then tweens x to 0 while fading alpha
		/// up from 0 over the duration.
		/// </summary>
		public void AnimateIn(bool reverse = false, float duration = 0.25f)
		{
			CompleteIfNeeded();

			var uiPanel = GetComponent<CanvasGroup>();
			uiPanel.alpha = 1;

			transform.localEulerAngles = Vector3.zero;
			introSequence = DOTween.Sequence();

			// Fade in from transparent.
			introSequence.Append(uiPanel.DOFade(0, duration).SetEase(FadeInEase).From());

			Vector3 position = new Vector3(MovementFromX, transform.localPosition.y, transform.localPosition.z);
			if (reverse) position.x *= -1;
			transform.localPosition = position;

			// Offset starting X to either side of the screen 
			introSequence.Insert(0, transform.DOLocalMoveX(0, duration).SetEase(MovementInEase));

			// Removing the from animation leaves the object's alpha in a weird state, so we'll manually set it.
			introSequence.OnComplete(() => canvasGroup.alpha = 1);
			introSequence.OnKill(() => introSequence = null);
		}

		/// <summary>
		/// Moves by -340, or +340 when reverse, relative to the current x, so by default the panel
		/// leaves toward the side opposite its entrance. The callback runs only when the sequence
		/// completes, not when it is killed.
		/// </summary>
		public void AnimateOut(bool reverse = false, float duration = 0.25f, TweenCallback onCompleteCallback = null)
		{
			CompleteIfNeeded();

			var uiPanel = GetComponent<CanvasGroup>();
			uiPanel.alpha = 1;

			exitSequence = DOTween.Sequence();

			// Fade out to transparent.
			exitSequence.Append(uiPanel.DOFade(0, duration).SetEase(FadeOutEase));

			// Slide object to the other side of the screen.
			exitSequence.Insert(0, transform.DOLocalMoveX(reverse ? MovementFromX : -MovementFromX,
				duration).SetEase(MovementOutEase).SetRelative());

			exitSequence.OnKill(() => exitSequence = null);

			if (onCompleteCallback != null)
			{
				exitSequence.OnComplete(onCompleteCallback);
			}
		}

		/// <summary>
		/// Completing jumps a playing sequence to its end and runs its OnComplete; both fields are
		/// cleared whether or not anything was playing.
		/// </summary>
		private void CompleteIfNeeded()
		{
			if (introSequence != null && introSequence.IsPlaying())
			{
				introSequence.Complete();
			}

			if (exitSequence != null && exitSequence.IsPlaying())
			{
				exitSequence.Complete();
			}

			introSequence = null;
			exitSequence = null;
		}

		// Always kill transitions if this script is disabled.
		public void OnDisable()
		{
			CompleteIfNeeded();
			transform.DOKill();
		}

		/// <summary>
		/// Killing leaves the panel wherever the tweens stopped and skips OnComplete, including the
		/// alpha reset.
		/// </summary>
		public void KillAnimations()
		{
			if (introSequence != null)
			{
				introSequence.Kill();
				introSequence = null;
			}

			if (exitSequence != null)
			{
				exitSequence.Kill();
				exitSequence = null;
			}

			transform.DOKill();
		}
	}
}
