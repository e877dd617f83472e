/*
 * Android entitlement manager in which every player holds the mobile entitlement.
 * GetEntitlementFor goes straight to GetPlayersEntitlement, upgrades return a new empty request,
 * Update does nothing, and ForceInvalidateCacheFor always reports true.
 */
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Players;

namespace Dramelix.PlatformSpecific.Entitlements
{
	internal class AndroidEntitlementManager : EntitlementManager
	{
		public override void Dispose()
		{
			base.Dispose();
		}

		public override EntitlementRequest AttemptToUpgrade(Bellalin.Common.Models.Players.PlayerId playerId)
		{
			return new EntitlementRequest();
		}

		public override void Update(float elapsedTime)
		{
		}

		public override Entitlement GetEntitlementFor(Bellalin.Common.Models.Players.PlayerId playerId)
		{
			return this.GetPlayersEntitlement(playerId);
		}

		protected override Entitlement GetPlayersEntitlement(Bellalin.Common.Models.Players.PlayerId playerId)
		{
			return Entitlement.MobileEntitlement;
		}

		protected override bool ForceInvalidateCacheFor(Bellalin.Common.Models.Players.PlayerId playerId)
		{
			return true;
		}
	}
}
