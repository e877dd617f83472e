// Stand-in for Unity Analytics (not on this machine): accepts every call and sends nothing.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static AnalyticsResult SetUserId(string userId)
		{
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			return AnalyticsResult.Ok;
		}
	}
}
