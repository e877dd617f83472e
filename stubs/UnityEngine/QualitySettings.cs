// Stand-in for UnityEngine (Unity is not on this machine): graphics quality settings; plain values.
namespace UnityEngine
{
	/// <summary>Graphics quality settings: plain values.</summary>
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
