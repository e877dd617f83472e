namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// The online service a profile belongs to. Other is a profile with no platform service.
	/// </summary>
	public enum PlatformServicesType
	{
		Other,
		Android,
		FacebookOculus,
		GooglePlayGames,
		IOS,
		IOSFacebook,
		IOSGameCenter,
		IOSGooglePlayGames,
		IOSN3DS,
		NintendoWiiU,
		PlayFabWebGL,
		PlayStation3,
		PlayStation3Instant,
		PlayStation4,
		PlayStation4Instant,
		PlayStationVita,
		Steam,
		SteamGiveAway,
		SteamGoG,
		WindowsStore,
		XBox,
		XBoxInBox,
		Xbox360,
		XboxOGDownload,
		XboxOne,
		XboxOneDownload
	}
}
