// Stand-in for DOTween (not on this machine): the static entry point (Init, Sequence, operations by id or target).
using System.Linq;

namespace DG.Tweening
{
	public static class DOTween
	{
		/// <summary>Starts the tween engine. Recycling, safe mode and log settings change nothing in this stand-in.</summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			TweenManager.EnsureComponent();
		}

		/// <summary>A new empty sequence, playing from this frame.</summary>
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		/// <summary>Completes the tweens with this id or target; returns how many.</summary>
		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			Tween[] found = Find(targetOrId);
			foreach (Tween tween in found)
			{
				tween.Complete();
			}

			return found.Length;
		}

		/// <summary>Restarts the tweens with this id or target; returns how many.</summary>
		public static int Restart(object targetOrId, bool includeDelay = true)
		{
			Tween[] found = Find(targetOrId);
			foreach (Tween tween in found)
			{
				tween.Restart(includeDelay);
			}

			return found.Length;
		}

		/// <summary>Kills the tweens with this id or target; returns how many.</summary>
		internal static int Kill(object targetOrId, bool complete)
		{
			Tween[] found = Find(targetOrId);
			foreach (Tween tween in found)
			{
				tween.Kill(complete);
			}

			return found.Length;
		}

		static Tween[] Find(object targetOrId)
		{
			return TweenManager.Active.Where(t => t.active && (Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))).ToArray();
		}
	}
}
