/*
 * Checks when a queued unlock popup may be offered, by asking
 * NotificationStateManager.CanShowState about the static pending queues of the unlock menus. Every
 * queue is cleared first, because static queues keep their contents from earlier tests. Completing
 * levels on a new player settings object then queues popups, and the test asks which popup state
 * would be offered from different current states and with or without the story-trial flag.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Settings;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// The unlock popups are static queues, so these run apart from the other tests that unlock.
    /// </summary>
    [Collection("Unlocks")]
    public class NotificationTests
    {
        /// <summary>
        /// Gets the popup state the manager would show, and checks that its bool result is true
        /// exactly when the out state is not None.
        /// </summary>
        private static GameStateType Shown(GameStateType currentState, Versus versus, bool isStoryTrial)
        {
            GameStateType result;
            bool show = NotificationStateManager.CanShowState(currentState, versus, isStoryTrial, out result);
            Assert.Equal(show, result != GameStateType.None);
            return result;
        }

        [Fact]
        public void AQueuedUnlockWaitsForTheLobbyAndAModifierIsNotShownDuringAStoryTrial()
        {
            var settings = new Settings(ModelSetup.AndroidServiceSettings());
            var versus = new Versus(null, null, null, null, null, null, null, settings, null, null, null, null, null);
            AvatarUnlockedMenu.PendingUnlockedAvatars.Clear();
            ModifierUnlockedMenu.PendingUnlockedModifiers.Clear();
            SkipTokenUnlockedMenu.PendingSkipTokens.Clear();
            MaxModifiersUnlockedMenu.PendingPopups.Clear();
            // With all four queues empty, nothing is offered even from Configuring.
            Assert.Equal(GameStateType.None, Shown(GameStateType.Configuring, versus, false));

            var unlockables = new PlayerSettings(true).UnlockableSettings;
            // The two completions queue at least an avatar popup and a modifier popup, as the
            // assertions below expect.
            unlockables.UnlockSettingsForLevelCompletion(429);
            unlockables.UnlockSettingsForLevelCompletion(509);
            // While Playing, the queued popups wait; from Configuring, the avatar popup comes
            // before the modifier one.
            Assert.Equal(GameStateType.None, Shown(GameStateType.Playing, versus, false));
            Assert.Equal(GameStateType.AvatarUnlockedMenu, Shown(GameStateType.Configuring, versus, false));

            AvatarUnlockedMenu.PendingUnlockedAvatars.Clear();
            // With the avatar queue emptied, the modifier popup is held back under the story-trial
            // flag and offered without it.
            Assert.Equal(GameStateType.None, Shown(GameStateType.Configuring, versus, true));
            Assert.Equal(GameStateType.ModifierUnlockedMenu, Shown(GameStateType.Configuring, versus, false));
        }
    }
}
