namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Shows one skip token award from the shared queue on each entry. The tokens themselves
    /// come from the cleared token levels, so showing them grants nothing more.
    /// </summary>
    public sealed class SkipTokenUnlockedMenu : StoryUnlockedMenu
    {
        /// <summary>The number of tokens of each award waiting to be shown.</summary>
        public static readonly Queue<int> PendingSkipTokens = new Queue<int>();

        public SkipTokenUnlockedMenu(GameServiceSettings gameServiceSettings, IPlayerProfile profile)
            : base(gameServiceSettings, GameStateType.SkipTokenUnlockedMenu, profile)
        {
        }

        public int NumberOfTokens { get; private set; }

        public IStringDescription Description { get; private set; }

        public static bool CanUnlockToken(IVersus versus)
        {
            return PendingSkipTokens.Count > 0;
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            this.NumberOfTokens = PendingSkipTokens.Dequeue();
            this.Description = new StringDescription(StringId.Unlocked, this.NumberOfTokens);
        }
    }
}
