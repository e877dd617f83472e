/*
 * Lists player activities for presence. Each member's byte is its position in the list, so
 * inserting or reordering members changes the value sent for every later one.
 */
namespace Bellalin.Common.Models.Network.Presence
{
    /// <summary>
    /// What a player is doing, as shown to friends. Presence data sends it as one byte.
    /// </summary>
    public enum PresenceType
    {
        /// <summary>
        /// Value 0, the default for a field of this type.
        /// </summary>
        HardCodedUnknown,
        Base,
        PauseGame,
        PostReplayScreen,
        WatchingCutscene,
        EnteringWorld,
        EnteringMatchMakingWorld,
        PlayingWorld,
        PlayingStory,
        PlayingPracticePuzzle,
        EnteringArcadeGame,
        EnteringMatchMakingArcadeGame,
        PlayingArcade,
        PlayingArcadeGame,
        PlayingLocalMultiplayer,
        EnteringMultiplayer,
        EnteringMatchMakingMultiplayer,
        EnteringPrivateMultiplayer,
        EnteringMatchMakingPrivateMultiplayer,
        EnteringMatchMakingCustomMatchMultiplayer,
        EnteringMatchMakingInProgressMultiplayer,
        InCreatingMultiplayer,
        InPrivateMultiplayer,
        InCustomMatchMultiplayer,
        InProgressMultiplayer,
        PlayingFriendOnlyMultiplayer,
        /// <summary>
        /// Value 26, the highest; the 27 members fit well inside one byte.
        /// </summary>
        PlayingPublicMultiplayer
    }
}
