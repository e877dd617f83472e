using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// A load or save in progress that waits for the network copy of the saved game.
	/// </summary>
	public interface INetworkGameLoader
	{
		IPlayerProfile Profile { get; }
		PlayerId PlayerId { get; }

		void OnNetworkReadSucceeded(IPlayerSettings networkSettings, IStatTracker networkStats, ChallengeData networkChallenges);
		void OnNetworkReadFailed(bool isNetworkSaveFileCorrupted);
	}
}
