// Stand-in for DOTween (not on this machine): how much DOTween logs.
namespace DG.Tweening
{
	public enum LogBehaviour
	{
		ErrorsOnly,
	}
}
