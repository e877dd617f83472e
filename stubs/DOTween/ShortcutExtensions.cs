// Stand-in for DOTween (not on this machine): the tween shortcuts on engine objects (DOScale,
// DOLocalMove…, DOFade) and DOKill.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>Tweens the local scale to endValue on all three axes.</summary>
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, LerpVector3, AddVector3);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, LerpVector3, AddVector3);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return new ValueTweener<float>(target, () => target.localPosition.x, x =>
			{
				Vector3 p = target.localPosition;
				target.localPosition = new Vector3(x, p.y, p.z);
			}, endValue, duration, LerpFloat, AddFloat);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return new ValueTweener<float>(target, () => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition;
				target.localPosition = new Vector3(p.x, y, p.z);
			}, endValue, duration, LerpFloat, AddFloat);
		}

		/// <summary>Tweens the alpha of the sprite's color.</summary>
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return new ValueTweener<float>(target, () => target.color.a, a =>
			{
				Color c = target.color;
				target.color = new Color(c.r, c.g, c.b, a);
			}, endValue, duration, LerpFloat, AddFloat);
		}

		/// <summary>Tweens the alpha of the image's color.</summary>
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return new ValueTweener<float>(target, () => target.color.a, a =>
			{
				Color c = target.color;
				target.color = new Color(c.r, c.g, c.b, a);
			}, endValue, duration, LerpFloat, AddFloat);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new ValueTweener<float>(target, () => target.alpha, a => target.alpha = a, endValue, duration, LerpFloat, AddFloat);
		}

		/// <summary>Kills every tween whose target is this component (completing them first if asked); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		static float LerpFloat(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		static float AddFloat(float a, float b)
		{
			return a + b;
		}

		static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * t;
		}

		static Vector3 AddVector3(Vector3 a, Vector3 b)
		{
			return a + b;
		}
	}
}
