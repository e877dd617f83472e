using System.IO;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Common.Models.Network.Presence
{
    /// <summary>
    /// Indicates what a player is presently doing in the game. Intended to be sent to friends that
    /// are part of their social network.
    /// </summary>
    public struct PresenceData
    {
        /// <summary>
        /// The id of the player of whom this presence data belongs to.
        /// </summary>
        public PlayerId PlayerId;

        /// <summary>
        /// Description of the presence type
        /// </summary>
        public PresenceType PresenceType;

        /// <summary>
        /// The game mode the player is currently playing. Ignored if <see cref="PresenceType"/> is not
        /// <see cref="PresenceType.PlayingArcade"/>.
        /// </summary>
        public Games.Modes.ModeType ModeType;

        /// <summary>
        /// The score for the presence type.
        /// </summary>
        public int CurrentScore;

        /// <summary>
        /// The current state of the session the player is currently in, if any.
        /// </summary>
        public SessionState SessionState;

        /// <summary>
        /// The kind of game state the player is in; compared by every detail level, so a change
        /// here always counts as a new presence.
        /// </summary>
        public GameStateType GameStateType;

        /// <summary>
        /// The id of the level in the arcade map or story mode the player is currently selecting or playing.
        /// </summary>
        public int LevelId;

        /// <summary>
        /// The number of stars on the level the player is currently selecting or playing.
        /// </summary>
        public int StarRating;

        /// <summary>
        /// The privacy of the session the player is currently in, if any.
        /// </summary>
        public SessionPrivacy SessionPrivacy;

        /// <summary>
        /// The number of open slots in the session the player is currently in, if any.
        /// </summary>
        public int NumberOfOpenSlots;

        /// <summary>
        /// Carried in memory only; WriteData never writes it, nor PlayerId, so neither travels in
        /// the serialized payload.
        /// </summary>
        public string LocalizedString;

        public PresenceData(PlayerId playerId,
                            PresenceType presenceType,
                            Games.Modes.ModeType modeType,
                            int currentScore,
                            SessionState sessionState,
                            GameStateType gameStateType,
                            int levelId,
                            int starRating,
                            SessionPrivacy sessionPrivacy,
                            int numberOfOpenSlots, string localizedString)
        {
            PlayerId = playerId;
            PresenceType = presenceType;
            ModeType = modeType;
            CurrentScore = currentScore;
            SessionState = sessionState;
            GameStateType = gameStateType;
            LevelId = levelId;
            StarRating = starRating;
            SessionPrivacy = sessionPrivacy;
            NumberOfOpenSlots = numberOfOpenSlots;
            LocalizedString = localizedString;
        }

        /// <summary>
        /// Returns true if the presence state needs to be sent to the network quickly. This is predominantly
        /// used to gauge whether a user is realistically playing, or is idle, etc.
        /// </summary>
        public bool IsHighPriorityPresence
        {
            get
            {
                return
                    PresenceType == PresenceType.PlayingArcade ||
                    PresenceType == PresenceType.PlayingStory ||
                    PresenceType == PresenceType.PlayingPracticePuzzle ||
                    PresenceType == PresenceType.WatchingCutscene ||
                    PresenceType == PresenceType.PlayingLocalMultiplayer ||
                    PresenceType == PresenceType.PlayingFriendOnlyMultiplayer ||
                    PresenceType == PresenceType.PlayingPublicMultiplayer;
            }
        }


        /// <summary>
        /// Writes a fixed 13-byte layout: seven single bytes, a four-byte score and a two-byte
        /// level id. Most fields are narrowed, so a LevelId above 32767 or a slot count above 255
        /// wraps silently. Field order must match whatever reads this back.
        /// </summary>
        public void WriteData(BinaryWriter writer)
        {
            writer.Write((byte) PresenceType);
            writer.Write((byte) ModeType);
            writer.Write(CurrentScore);
            writer.Write((byte) SessionState);
            writer.Write((byte) GameStateType);
            writer.Write((short) LevelId);
            writer.Write((byte) StarRating);
            writer.Write((byte) SessionPrivacy);
            writer.Write((byte) NumberOfOpenSlots);
        }

        /// <summary>
        /// Decides whether a new presence differs enough from this one to be worth sending. Coarser
        /// levels ignore score, session and star changes so that small churn does not produce
        /// network traffic.
        /// </summary>
        public bool IsEqual(PresenceDetailLevel presenceDetailLevel,
                            Games.Modes.ModeType modeType,
                            int currentScore,
                            SessionState sessionState,
                            GameStateType gameStateType,
                            int levelId,
                            int starRating,
                            SessionPrivacy sessionPrivacy,
                            int numberOfOpenSlots)
        {
            switch (presenceDetailLevel)
            {
                case PresenceDetailLevel.Long:
                    return
                        ModeType == modeType &&
                        CurrentScore == currentScore &&
                        SessionState == sessionState &&
                        GameStateType == gameStateType &&
                        LevelId == levelId &&
                        StarRating == starRating &&
                        SessionPrivacy == sessionPrivacy &&
                        NumberOfOpenSlots == numberOfOpenSlots;

                // Levels are compared in blocks of 100 by integer division, so moving from level
                // 205 to 299 is not a change but 299 to 300 is.
                case PresenceDetailLevel.ShortScoped:
                    return
                        ModeType == modeType &&
                        GameStateType == gameStateType &&
                        LevelId/100 == levelId/100;

                // Any unrecognised detail level falls through to the Short comparison.
                default:
                case PresenceDetailLevel.Short:
                    return
                        ModeType == modeType &&
                        GameStateType == gameStateType &&   
                        LevelId == levelId;
            }
        }

        /// <summary>
        /// All fields hold their default values, including a null LocalizedString.
        /// </summary>
        public static readonly PresenceData Empty = new PresenceData();
    }
}
