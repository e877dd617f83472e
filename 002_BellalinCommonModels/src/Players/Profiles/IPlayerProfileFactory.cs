namespace Bellalin.Common.Models.Players.Profiles
{
	/// <summary>
	/// Makes profiles: the primary (signed-in) one, local guests, and stand-ins for remote players.
	/// </summary>
	public interface IPlayerProfileFactory
	{
		IPlayerProfileManager ProfileManager { get; }

		IPlayerProfile CreateProfile(PlayerType playerType);
		INetworkProfile CreateNetworkProfile(PlayerId playerId);
		void UpdateProfileAdditionalData(INetworkProfile profile, byte[] additionalData, bool isNewProfile);
	}
}
