// Stand-in for DOTween (not on this machine): a sequence plays the tweens added to it on one timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
	/// <summary>Tweens placed on one timeline (Append at its end, Insert at a time); its duration reaches the last end.</summary>
	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

		internal Sequence()
		{
			TweenManager.Add(this);
		}

		/// <summary>Takes a tween out of the manager and plays it from atPosition on this timeline.</summary>
		internal void Add(float atPosition, Tween tween)
		{
			TweenManager.Remove(tween);
			tween.sequenceParent = this;
			this.children.Add(new KeyValuePair<float, Tween>(atPosition, tween));
			if (atPosition + tween.FullDuration > this.duration)
			{
				this.duration = atPosition + tween.FullDuration;
			}
		}

		internal override void Startup()
		{
		}

		internal override void ApplyAt(float loopTime, bool backwards)
		{
			float time = backwards ? this.duration - loopTime : loopTime;
			foreach (KeyValuePair<float, Tween> child in this.children.ToArray())
			{
				child.Value.Goto(time - child.Key);
			}
		}

		internal override void Rewind(bool includeDelay)
		{
			for (int i = this.children.Count - 1; i >= 0; i--)
			{
				this.children[i].Value.Rewind(true);
			}

			this.position = includeDelay ? 0 : this.delay;
			this.isComplete = false;
		}

		internal override void KillChildren()
		{
			foreach (KeyValuePair<float, Tween> child in this.children)
			{
				child.Value.Kill();
			}
		}
	}
}
