// Stand-in for Unity Analytics (not on this machine): the result of an analytics call.
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
	}
}
