// Stand-in for UnityEngine (Unity is not on this machine): a background load; here it is done when made
// (a level load at the end of the frame).
namespace UnityEngine
{
	/// <summary>A background operation (resource or level load); here it is done when made.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done = true;

		public bool isDone
		{
			get { return this.done; }
		}

		public float progress
		{
			get { return this.done ? 1f : 0f; }
		}

		public override bool KeepWaiting
		{
			get { return !this.done; }
		}
	}
}
