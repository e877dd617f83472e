using System;
using System.Collections.Generic;

using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Entitlements
{
	/// <summary>
	/// Looks up each player's entitlement from the platform and caches it; a platform subclass says
	/// when the cache must be rebuilt.
	/// </summary>
	public abstract class EntitlementManager : IDisposable
	{
		private readonly Dictionary<PlayerId, Entitlement> cache = new Dictionary<PlayerId, Entitlement>();

		/// <summary>
		/// Party mode unlocks every avatar and modifier while it is on.
		/// </summary>
		public static bool PartyModeEnabled { get; private set; }

		public static bool UnlockAllCharacters { get; set; }

		public void SetPartyMode(bool enabled)
		{
			PartyModeEnabled = enabled;
		}

		/// <summary>
		/// Starts an upgrade purchase for the player; the entitlement changes only once the
		/// platform reports it.
		/// </summary>
		public abstract EntitlementRequest AttemptToUpgrade(PlayerId playerId);

		public virtual void Update(float elapsedTime)
		{
		}

		public virtual Entitlement GetEntitlementFor(PlayerId playerId)
		{
			Entitlement entitlement;
			if (ForceInvalidateCacheFor(playerId) || !cache.TryGetValue(playerId, out entitlement))
			{
				entitlement = GetPlayersEntitlement(playerId);
				cache[playerId] = entitlement;
			}
			return entitlement;
		}

		public virtual void Dispose()
		{
			cache.Clear();
		}

		protected abstract Entitlement GetPlayersEntitlement(PlayerId playerId);

		protected virtual bool ForceInvalidateCacheFor(PlayerId playerId)
		{
			return false;
		}
	}
}
