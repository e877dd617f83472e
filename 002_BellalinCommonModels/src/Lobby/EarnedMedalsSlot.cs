namespace Bellalin.Common.Models.Lobby
{
    using System;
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
        /// <summary>
        /// Entries a page up or down moves
        /// </summary>
        private const int PageSize = 6;

        /// <summary>
        /// The highest offset is total - 4, so the last four medals stay on screen
        /// </summary>
        private const int OffsetFromTotal = 4;

        private readonly ISoundPlayer soundPlayer;

        public EarnedMedalsSlot(IController controller, IPlayerProfile player, IChallengeMaker challenges, ISettings settings, int slot, ISoundPlayer soundPlayer, bool shouldCondense)
            : base(LobbySlotType.EarnedMedals, StringId.Null, player, controller, challenges, settings, slot)
        {
            this.soundPlayer = soundPlayer;
            this.Medals = MedalMaker.Catalogue;
            this.ShouldCondense = shouldCondense;
            this.UpdateArrows();
        }

        /// <summary>
        /// Gets the index of the first medal shown
        /// </summary>
        public int Offset { get; private set; }

        public IMedal[] Medals { get; private set; }

        /// <summary>Read through to the profile, so counts stay current.</summary>
        public IStatTracker Stats
        {
            get { return this.Profile.Stats; }
        }

        /// <summary>
        /// Scrolls the list; returns true only when Offset changed
        /// </summary>
        public override bool OnInput(ActionType input)
        {
            int maximumOffset = Math.Max(0, this.Medals.Length - OffsetFromTotal);
            int offset = this.Offset;
            if (input.Matches(ActionType.MenuUp))
                offset--;
            else if (input.Matches(ActionType.MenuDown))
                offset++;
            else if (input.Matches(ActionType.PageUp))
                offset -= PageSize;
            else if (input.Matches(ActionType.PageDown))
                offset += PageSize;
            else if (input.Matches(ActionType.PageHome))
                offset = 0;
            else if (input.Matches(ActionType.PageEnd))
                offset = maximumOffset;

            offset = Math.Max(0, Math.Min(maximumOffset, offset));
            bool moved = offset != this.Offset;
            if (moved)
            {
                this.Offset = offset;
                this.soundPlayer.Play(SoundEffect.MenuUp);
            }

            this.UpdateArrows();
            return moved;
        }

        private void UpdateArrows()
        {
            this.ShowUpArrow = this.Offset > 0;
            this.ShowDownArrow = this.Offset < this.Medals.Length - OffsetFromTotal;
        }
    }
}
