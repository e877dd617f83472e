using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using System.Collections.Generic;

namespace Bellalin.Common.Models.Games.States
{
    /// <summary>
    /// Shows one modifier from the shared static queue for each entry into the state.
    /// </summary>
    public sealed class ModifierUnlockedMenu : StoryUnlockedMenu
    {
        /// <summary>
        /// Static, so unlocks queued from anywhere survive between instances; each Enter consumes
        /// exactly one.
        /// </summary>
        public static readonly Queue<ConfigurationModifier> PendingUnlockedModifiers = new Queue<ConfigurationModifier>();

        // This value will be altered based on the circumstances that cause it to be unlocked
        public static StringId UnlockedStringToUse { get; set; }

        static ModifierUnlockedMenu()
        {
            // Default text, used until some caller assigns a different string.
            UnlockedStringToUse = StringId.ModifierUnlockedDescription;
        }

        public ModifierUnlockedMenu(GameServiceSettings gameServiceSettings, IPlayerProfile profile)
            : base(gameServiceSettings, GameStateType.ModifierUnlockedMenu, profile)
        {
        }

        public override bool IsGui
        {
            get { return true; }
        }

        public ConfigurationModifier ConfigurationModifier { get; private set; }

        public IStringDescription Description { get; private set; }

        /// <summary>
        /// The versus argument is not read; only the trial flag and the queue count decide.
        /// </summary>
        public static bool CanUnlockModifier(IVersus versus, bool isStoryTrial)
        {
            // Ensure we are not in a story trial
            if (isStoryTrial)
            {
                return false;
            }

            // Ensure we have at least one modifier in the queue
            return PendingUnlockedModifiers.Count > 0;
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);

            // Store the ConfigurationModifier as it will be dequeued below
            this.ConfigurationModifier = PendingUnlockedModifiers.Dequeue();

            // Create the Description IStringDescription object
            this.Description = new StringDescription(UnlockedStringToUse, StringIdHelper.ToStringId(ConfigurationModifier));
        }
    }
}
