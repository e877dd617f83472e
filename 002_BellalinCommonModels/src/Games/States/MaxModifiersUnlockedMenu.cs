/*
 * Shows one popup per entry queued in PendingPopups. CanUnlockMaxModifiers tests only the queue
 * count, and each Enter removes one entry before building the message from the maximum concurrent
 * modifier count. The queued bool values are not read.
 */
namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Persistence;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Tells the player that more modifiers can now be used at once; one queued popup per entry.
    /// </summary>
    public sealed class MaxModifiersUnlockedMenu : StoryUnlockedMenu
    {
        public static readonly Queue<bool> PendingPopups = new Queue<bool>();

        public MaxModifiersUnlockedMenu(GameServiceSettings gameServiceSettings, IPlayerProfile profile)
            : base(gameServiceSettings, GameStateType.MaxModifiersUnlockedMenu, profile)
        {
        }

        public IStringDescription Description { get; private set; }

        public static bool CanUnlockMaxModifiers(IVersus versus)
        {
            return PendingPopups.Count > 0;
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            // Dequeue throws on an empty queue, so the state must only be entered after
            // CanUnlockMaxModifiers returned true.
            PendingPopups.Dequeue();
            this.Description = new StringDescription(StringId.MaxModifiersUnlockedMessage, UnlockableSettings.MaxConcurrentModifiersPossible);
        }
    }
}
