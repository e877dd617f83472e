// Stand-in for Unity Ads (not on this machine): options of one Advertisement.Show.
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		/// <summary>Called with the outcome of the ad.</summary>
		public Action<ShowResult> resultCallback { get; set; }
	}
}
