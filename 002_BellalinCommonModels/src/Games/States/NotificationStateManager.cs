/*
 * Chooses which unlock screen, if any, should appear next. It checks in a fixed priority: avatar,
 * modifier, skip token and max modifiers, each only when the current state is Configuring, and
 * then the challenge screen from any state. It returns true with the chosen type, or false with
 * None. PendingState and PendingCutscene are static slots that other code sets and reads.
 */
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Games.States
{
    public sealed class NotificationStateManager
    {
        public static GameStateChangeRequest PendingState { get; set; }

        public static CutscenePlayer PendingCutscene { get; set; }

        public static bool CanShowState(GameStateType currentState, IVersus versus, bool isStoryTrial,
            out GameStateType result)
        {
            result = GameStateType.None;

            // Don't bother if unlock screens aren't supported
            if (versus.GameServiceSettings != null && !versus.GameServiceSettings.SupportsUnlockScreens)
            {
                return false;
            }

            // Avatar and modifier states should only be coming out of configuring
            if (AvatarUnlockedMenu.CanUnlockAvatar(versus) && currentState == GameStateType.Configuring)
            {
                result = GameStateType.AvatarUnlockedMenu;
            }
            else if (ModifierUnlockedMenu.CanUnlockModifier(versus, isStoryTrial) && currentState == GameStateType.Configuring)
            {
                result = GameStateType.ModifierUnlockedMenu;
            }
            else if (SkipTokenUnlockedMenu.CanUnlockToken(versus) && currentState == GameStateType.Configuring)
            {
                result = GameStateType.SkipTokenUnlockedMenu;
            }
            else if (MaxModifiersUnlockedMenu.CanUnlockMaxModifiers(versus) && currentState == GameStateType.Configuring)
            {
                result = GameStateType.MaxModifiersUnlockedMenu;
            }

            // Show this state regardless so its off a screen when we want to play the fireworks
            else if (ChallengeUnlockedMenu.CanUnlockChallenge(versus))
            {
                result = GameStateType.ChallengeUnlockedMenu;
            }

            // Example: from Playing with an avatar queued and a challenge available, the avatar
            // check fails on the state and ChallengeUnlockedMenu is returned.
            return result != GameStateType.None;
        }
    }
}
