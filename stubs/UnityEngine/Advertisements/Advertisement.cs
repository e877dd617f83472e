// Stand-in for Unity Ads (not on this machine): a service with no ads to show, so nothing is ever
// ready and every Show reports ShowResult.Failed.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		/// <summary>False: no ad is ever loaded.</summary>
		public static bool IsReady()
		{
			return false;
		}

		public static void Show(string placementId)
		{
			Show(placementId, null);
		}

		/// <summary>Shows nothing and reports Failed to the options' resultCallback, if any.</summary>
		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(ShowResult.Failed);
			}
		}
	}
}
