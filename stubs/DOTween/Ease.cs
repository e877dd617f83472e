// Stand-in for DOTween (not on this machine): the easing curves used by the game, and their formulas.
using System;

namespace DG.Tweening
{
	public enum Ease
	{
		/// <summary>DOTween's default ease.</summary>
		OutQuad,
		OutCubic,
		InQuart,
		OutQuart,
		OutBack,
		OutElastic,
	}

	/// <summary>Maps the played fraction of a tween (0..1) to the fraction of its change.</summary>
	internal static class EaseManager
	{
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.OutCubic:
					return (t - 1) * (t - 1) * (t - 1) + 1;
				case Ease.InQuart:
					return t * t * t * t;
				case Ease.OutQuart:
					return 1 - (t - 1) * (t - 1) * (t - 1) * (t - 1);
				case Ease.OutBack:
					const float overshoot = 1.70158f;
					return (t - 1) * (t - 1) * ((overshoot + 1) * (t - 1) + overshoot) + 1;
				case Ease.OutElastic:
					if (t <= 0 || t >= 1)
					{
						return t <= 0 ? 0 : 1;
					}

					const float period = 0.3f;
					return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period) + 1);
				default:
					return -t * (t - 2);
			}
		}
	}
}
