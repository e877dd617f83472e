namespace Bellalin.Common.Models.Lobby
{
    using Bellalin.Common.Models.Challenges;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Medals;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// The stats page listing every medal with how often the profile earned it.
    /// </summary>
    public sealed class EarnedMedalsSlot : LobbySlotBase
    {
        public EarnedMedalsSlot(IController controller, IPlayerProfile player, IChallengeMaker challenges, ISettings settings, int slot, ISoundPlayer soundPlayer, bool shouldCondense)
            : base(LobbySlotType.EarnedMedals, StringId.Null, player, controller, challenges, settings, slot)
        {
            this.Medals = MedalMaker.Catalogue;
            this.ShouldCondense = shouldCondense;
        }

        public IMedal[] Medals { get; private set; }

        /// <summary>Read through to the profile, so counts stay current.</summary>
        public IStatTracker Stats
        {
            get { return this.Profile.Stats; }
        }
    }
}
