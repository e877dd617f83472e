// Stand-in for DOTween (not on this machine): how a tween repeats.
namespace DG.Tweening
{
	public enum LoopType
	{
		/// <summary>Each loop starts again from the start value (the default).</summary>
		Restart,

		/// <summary>Loops go forward and backward in turn.</summary>
		Yoyo,
	}
}
