// Stand-in for Unity Ads (not on this machine): the outcome of showing an ad.
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Finished,
	}
}
