namespace Bellalin.Common.Models.Ads
{
	/// <summary>
	/// Shows adverts, e.g. one after an arcade game.
	/// </summary>
	public interface IAdManager
	{
		void ShowPostArcadeAd();
	}
}
