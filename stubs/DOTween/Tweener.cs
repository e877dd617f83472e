// Stand-in for DOTween (not on this machine): a tween of one value of a target (position, scale, alpha...).
using System;

namespace DG.Tweening
{
	/// <summary>A tween that moves one value of its target from a start to an end value.</summary>
	public abstract class Tweener : Tween
	{
		/// <summary>Swaps start and end: the target jumps to the given value now and tweens back to its current one.</summary>
		internal abstract void SetFrom();
	}

	/// <summary>A Tweener of a value of type T, read and written through a getter and a setter.</summary>
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		T startValue;
		T endValue;
		bool isFrom;

		internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
			TweenManager.Add(this);
		}

		internal override void SetFrom()
		{
			T current = this.getter();
			this.startValue = this.isRelative ? this.add(current, this.endValue) : this.endValue;
			this.endValue = current;
			this.isFrom = true;
			this.setter(this.startValue);
		}

		internal override void Startup()
		{
			if (this.isFrom)
			{
				return;
			}

			this.startValue = this.getter();
			if (this.isRelative)
			{
				this.endValue = this.add(this.startValue, this.endValue);
			}
		}

		internal override void ApplyAt(float loopTime, bool backwards)
		{
			float t = this.duration > 0 ? loopTime / this.duration : 1f;
			if (backwards)
			{
				t = 1f - t;
			}

			this.setter(this.lerp(this.startValue, this.endValue, EaseManager.Evaluate(this.easeType, t)));
		}
	}
}
