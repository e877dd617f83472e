// Stand-in for UnityEngine (Unity is not on this machine): a coroutine wait of some seconds of game time.
namespace UnityEngine
{
	/// <summary>Waits the given number of seconds of game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
