namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// The online network a platform service belongs to; several services share one network and
	/// its texts. None is a service without a network of its own.
	/// </summary>
	public enum PlatformNetworkType
	{
		None,
		Android,
		FacebookOculus,
		GooglePlayGames,
		IOSCommon,
		PlayStation3_4_WiiUCommon,
		PlaystationVitaCommon,
		Steam,
		XBLiveCommon
	}
}
