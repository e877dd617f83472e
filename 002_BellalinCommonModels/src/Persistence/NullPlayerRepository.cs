using System;

using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// A repository that keeps nothing: a profile on it starts fresh and is never written. A save
	/// callback runs at once.
	/// </summary>
	public sealed class NullPlayerRepository : IPlayerRepository
	{
		public void Update(float elapsedTime)
		{
		}

		public void Load(IPlayerProfile profile, PlayerId playerId)
		{
		}

		public void Save(IPlayerProfile profile, PlayerId playerId, Action onSaveCompleted, bool forceSave)
		{
			if (onSaveCompleted != null)
			{
				onSaveCompleted();
			}
		}

		public void Delete(IPlayerProfile profile, PlayerId playerId)
		{
		}
	}
}
