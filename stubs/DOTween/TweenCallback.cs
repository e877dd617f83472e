// Stand-in for DOTween (not on this machine): the callback of OnComplete and OnKill.
namespace DG.Tweening
{
	public delegate void TweenCallback();
}
