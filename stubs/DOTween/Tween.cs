// Stand-in for DOTween (not on this machine): the base of tweens and sequences. A tween plays from
// the frame it is made, waits its delay, runs its loops and, at the end, applies its end value,
// calls OnComplete and is killed (OnKill). Tweens inside a Sequence are played by the sequence.
namespace DG.Tweening
{
	/// <summary>A tween or a sequence, played by the tween manager each frame.</summary>
	public abstract class Tween
	{
		/// <summary>Id used by DOTween.Restart/Complete(id).</summary>
		public object id;

		internal object target;
		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType = Ease.OutQuad;
		internal bool isRelative;
		internal TweenCallback onComplete;
		internal TweenCallback onKill;
		internal Sequence sequenceParent;
		internal bool active = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal bool startupDone;

		/// <summary>Time played since the start (or last restart), delay included.</summary>
		internal float position;

		/// <summary>Delay plus all loops; infinite for infinite loops.</summary>
		internal float FullDuration
		{
			get { return this.loops == -1 ? float.PositiveInfinity : this.delay + this.duration * this.loops; }
		}

		/// <summary>Reads the start values, once the delay is over.</summary>
		internal abstract void Startup();

		/// <summary>Applies the state at loopTime (0..duration) of one loop, played backwards for odd Yoyo loops.</summary>
		internal abstract void ApplyAt(float loopTime, bool backwards);

		/// <summary>Puts the target back to its start values and the tween back to its start.</summary>
		internal virtual void Rewind(bool includeDelay)
		{
			if (this.startupDone)
			{
				this.ApplyAt(0, false);
			}

			this.position = includeDelay ? 0 : this.delay;
			this.isComplete = false;
		}

		/// <summary>Moves the tween to a position (delay included), completing it when past its end.</summary>
		internal void Goto(float newPosition)
		{
			if (!this.active || this.isComplete)
			{
				return;
			}

			this.position = newPosition;
			if (newPosition < this.delay)
			{
				return;
			}

			if (!this.startupDone)
			{
				this.startupDone = true;
				this.Startup();
			}

			float elapsed = newPosition - this.delay;
			if (this.loops != -1 && elapsed >= this.duration * this.loops)
			{
				this.ApplyAt(this.duration, this.loopType == LoopType.Yoyo && (this.loops - 1) % 2 == 1);
				this.isComplete = true;
				if (this.onComplete != null)
				{
					this.onComplete();
				}

				if (this.sequenceParent == null)
				{
					this.Kill();
				}

				return;
			}

			int loop = this.duration > 0 ? (int)(elapsed / this.duration) : 0;
			this.ApplyAt(elapsed - loop * this.duration, this.loopType == LoopType.Yoyo && loop % 2 == 1);
		}

		/// <summary>Stops the tween for good (after completing it, if asked) and calls OnKill.</summary>
		public void Kill(bool complete = false)
		{
			if (complete)
			{
				this.Complete();
			}

			if (!this.active)
			{
				return;
			}

			this.active = false;
			TweenManager.Remove(this);
			this.KillChildren();
			if (this.onKill != null)
			{
				this.onKill();
			}
		}

		internal virtual void KillChildren()
		{
		}

		/// <summary>Jumps to the end: end values, OnComplete, then killed. Infinite loops are not completed.</summary>
		public void Complete()
		{
			if (this.active && this.loops != -1)
			{
				this.Goto(this.FullDuration);
			}
		}

		/// <summary>True while the tween is alive, not paused and not complete.</summary>
		public bool IsPlaying()
		{
			return this.active && this.isPlaying && !this.isComplete;
		}

		/// <summary>Rewinds to the start values and plays again.</summary>
		public void Restart(bool includeDelay = true)
		{
			if (!this.active)
			{
				return;
			}

			this.Rewind(includeDelay);
			this.isPlaying = true;
		}

		/// <summary>A yield instruction that a coroutine waits on until the tween completes or is killed.</summary>
		public UnityEngine.YieldInstruction WaitForCompletion()
		{
			return new WaitForTweenCompletion(this);
		}

		sealed class WaitForTweenCompletion : UnityEngine.YieldInstruction
		{
			readonly Tween tween;

			internal WaitForTweenCompletion(Tween tween)
			{
				this.tween = tween;
			}

			public override bool KeepWaiting
			{
				get { return this.tween.active && !this.tween.isComplete; }
			}
		}
	}
}
