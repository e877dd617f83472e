// Stand-in for DOTween (not on this machine): the list of playing tweens and the component that
// advances them each frame of the engine's frame loop, as DOTween's own "[DOTween]" object does.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>Holds the tweens that are not inside a sequence and advances them by Time.deltaTime each frame.</summary>
	internal static class TweenManager
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent component;

		internal static IEnumerable<Tween> Active
		{
			get { return tweens.ToArray(); }
		}

		internal static void Add(Tween tween)
		{
			EnsureComponent();
			tweens.Add(tween);
		}

		internal static void Remove(Tween tween)
		{
			tweens.Remove(tween);
		}

		/// <summary>Makes the "[DOTween]" object whose Update plays the tweens; a scene reset destroys it, and the tweens of that scene with it.</summary>
		internal static void EnsureComponent()
		{
			if (component == null)
			{
				tweens.Clear();
				GameObject host = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(host);
				component = host.AddComponent<DOTweenComponent>();
			}
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tween tween in tweens.ToArray())
			{
				if (tween.active && tween.isPlaying && tween.sequenceParent == null)
				{
					tween.Goto(tween.position + deltaTime);
				}
			}
		}
	}

	/// <summary>DOTween's engine object: plays the tweens once a frame.</summary>
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			TweenManager.Update(Time.deltaTime);
		}
	}
}
