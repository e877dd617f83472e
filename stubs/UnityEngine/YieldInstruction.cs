// Stand-in for UnityEngine (Unity is not on this machine): what a coroutine can wait on.
//
// Hook for other stand-ins (e.g. DOTween's WaitForCompletion): derive from YieldInstruction and
// override KeepWaiting; a coroutine that yields it resumes in the first frame where KeepWaiting is false.
namespace UnityEngine
{
	/// <summary>Something a coroutine can yield; it resumes once <see cref="KeepWaiting"/> is false.</summary>
	public class YieldInstruction
	{
		/// <summary>True while a coroutine that yielded this must still wait (override in waiting instructions).</summary>
		public virtual bool KeepWaiting
		{
			get { return false; }
		}
	}
}
