/*
 * Lobby slot of the stats type that pairs a title with the stat definitions to display, reading
 * current values through the player profile's stat tracker. The hidden string starts unset and has
 * a public setter, alongside an optional argument object.
 */
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Lobby
{
	public sealed class StatsSlot : LobbySlotBase
	{
		public StatsSlot(StringId title, IController controller, IPlayerProfile player, IChallengeMaker challenges, ISettings settings, int slot, StatValuePair[] statDefinitions, bool shouldCondense)
			: base(LobbySlotType.Stats, title, player, controller, challenges, settings, slot)
		{
			this.StatDefinitions = statDefinitions;
			this.HiddenString = StringId.Null;
			this.ShouldCondense = shouldCondense;
		}

		public IStatTracker Stats
		{
			get { return this.Profile.Stats; }
		}

		public StatValuePair[] StatDefinitions { get; private set; }
		public StringId HiddenString { get; set; }
		public object HiddenStringArg { get; set; }
	}
}
