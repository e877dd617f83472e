/*
 * Lobby slot of the avatar-selection type, built with no title string, that carries the
 * AvatarSelector it is given alongside the player, controller, challenge and settings data passed
 * to the base slot.
 */
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Lobby
{
	public sealed class AvatarSelectionSlot : LobbySlotBase
	{
		public AvatarSelectionSlot(IController controller, IPlayerProfile player, IChallengeMaker challenges, ISettings settings, int slot, AvatarSelector avatarSelector)
			: base(LobbySlotType.AvatarSelection, StringId.Null, player, controller, challenges, settings, slot)
		{
			this.AvatarSelector = avatarSelector;
		}

		public AvatarSelector AvatarSelector { get; private set; }
	}
}
