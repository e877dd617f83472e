using System;

using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// Loads, saves and deletes a profile's saved game (settings, stats and challenges).
	/// </summary>
	public interface IPlayerRepository
	{
		void Update(float elapsedTime);
		void Load(IPlayerProfile profile, PlayerId playerId);
		void Save(IPlayerProfile profile, PlayerId playerId, Action onSaveCompleted, bool forceSave);
		void Delete(IPlayerProfile profile, PlayerId playerId);
	}
}
