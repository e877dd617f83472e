/*
 * Declares where every network message of the game is built and where a received one is read back.
 * The members are grouped by who the messages are for: the session service, the scoreboards, and
 * the other machines of a session. Reading mirrors writing: Serialize writes the type byte before
 * the fields, and ReadMessage reads that byte to pick the reader, which takes the rest and checks
 * the trailing guard, as EventNetworkMessage's reading constructor does.
 */
using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Builds every network message the game sends, and reads a received one back.
    /// </summary>
    public interface INetworkMessageFactory
    {
        /// <summary>
        /// Reads one message, type byte first, as written by its Serialize.
        /// </summary>
        NetworkMessage ReadMessage(PlayerId sender, BinaryReader reader, IPresenceFactory presenceFactory);

        // Session service
        NetworkMessage CreateNetworkCreateSession(PlayerId[] players, int[] ranks, NetworkSessionSettings settings);

        /// <summary>
        /// Unlike creating, joining and leaving name an existing session by its SessionId.
        /// </summary>
        NetworkMessage CreateNetworkJoinSession(SessionId sessionId, PlayerId[] players, int[] ranks);

        NetworkMessage CreateNetworkLeaveSession(SessionId sessionId, PlayerId[] players);

        /// <summary>
        /// Sent when the host, the player limit or the session settings change, with all three
        /// given together.
        /// </summary>
        NetworkMessage CreateNetworkSessionDataChange(PlayerId host, int maxNetworkPlayers, NetworkSessionSettings settings);

        NetworkMessage CreateNetworkSessionHostChange(PlayerId host);

        NetworkMessage CreateNetworkSessionMemberChange(int maxNetworkPlayers);

        NetworkMessage CreateNetworkSessionRankChange(PlayerId[] players, int[] ranks);

        NetworkMessage CreateNetworkPresenceChange(PlayerId player, PresenceData presenceData);

        /// <summary>
        /// Starting names only the mode; stopping names only the last winner.
        /// </summary>
        NetworkMessage CreateEventGameStart(ModeType modeType);

        NetworkMessage CreateEventGameStop(PlayerId lastWinner);

        NetworkMessage CreateChatStart(PlayerId[] players);

        NetworkMessage CreateChatAddPlayer(PlayerId player);

        NetworkMessage CreateChatRemovePlayer(PlayerId player);

        NetworkMessage CreateChatMutePlayer(PlayerId player, bool isMuted);

        // Scoreboards
        NetworkMessage CreateNetworkScoreAdd(PlayerId player, int character, PlatformServicesType platformType, ScoreboardId scoreboardId, int rank, int score);

        /// <summary>
        /// The cancel below takes the same arguments as this query.
        /// </summary>
        NetworkMessage CreateNetworkQueryScores(PlayerId player, ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageOffset, int pageSize);

        NetworkMessage CreateNetworkQueryScoresCancel(PlayerId player, ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageOffset, int pageSize);

        /// <summary>
        /// Takes scores that were already built as NetworkScoreNetworkMessage entries, together
        /// with the result state of the query.
        /// </summary>
        NetworkMessage CreateNetworkScoreList(ScoreboardResultState scoreboardResultState, List<NetworkScoreNetworkMessage> scores, ScoreboardId scoreboardId, ScoreboardType scoreboardType);

        // Between the machines of a session
        NetworkMessage CreateGameState(PlayerId sender, AvatarType? activeAvatar, PlayerId lastWinner, byte taunt, PlayerId[] playerIds, int handicapFloor, List<int> seeds, int[] scores, ModeType modeType, MatchModeLimitSettings matchModeLimitSettings, PuzzleSettings puzzleSettings, RoundSettings roundSettings, int roundId, int gameStartRoundId);

        /// <summary>
        /// Carries less than a game state: no settings, seeds or player list, only the avatar, last
        /// winner, scores and round.
        /// </summary>
        NetworkMessage CreateLobbyState(PlayerId sender, AvatarType? activeAvatar, PlayerId lastWinner, int[] scores, int roundId);

        NetworkMessage CreateSettingsChange(PlayerId sender, bool[] closedSlots, ModeType modeType, MatchModeLimitSettings matchModeLimitSettings);

        NetworkMessage CreateSlotChange(PlayerId sender, PlayerId[] playerIds, int[] characters, int[] roundJoined);

        /// <summary>
        /// gameState goes with GameState actions, and scores, the synchronized stats followed by
        /// the seed, with ShowSimulation ones, as in MatchAction; targetSlot is the slot that a
        /// host's SwapSimulations answer carries when a client asks to move right or left in the
        /// lobby.
        /// </summary>
        NetworkMessage CreateMatchAction(PlayerId sender, PlayerId sourcePlayer, PlayerId targetPlayer, int targetSlot, uint tick, MatchActionType matchActionType, byte[] gameState, int[] scores, int roundId, int additionalInfo1, int additionalInfo2);

        NetworkMessage CreateRemoveProfile(PlayerId sender, PlayerId player);

        /// <summary>
        /// Reports a mismatch seen at a tick and round: either the lengths differ, or at a byte
        /// position the local and network values differ.
        /// </summary>
        NetworkMessage CreatePlayerOutOfSync(PlayerId sender, PlayerId player, uint tick, int roundId, bool isLengthProblem, byte position, byte localValue, byte networkValue);

        /// <summary>
        /// Describes one player of the sender's machine to the others: slot, readiness, the round
        /// joined, experience, handicap and unlocked avatars.
        /// </summary>
        NetworkMessage CreateIntroduction(PlayerId sender, PlayerId player, int character, bool hasSlot, bool isReady, int roundJoined, PlatformServicesType platformServicesType, int slot, int experience, int handicap, int unlockedAvatars, byte[] additionalData);

        /// <summary>
        /// Besides the acks, history and row requests, it can carry one player's game state and
        /// scores, and the same state ack ticks as a state window.
        /// </summary>
        NetworkMessage CreateInputWindow(PlayerId sender, PlayerId player, int roundId, uint ackAck, uint ackTick, uint historyTick, HistoryAck[] historyAcks, HistoryWindow[] historyWindows, RowRequest[] rowRequests, MessageQueue messageQueue, uint compressedDataSize, byte[] compressedData, PlayerId gameStatePlayer, byte[] gameState, int[] scores, uint stateAckAck, uint stateAckTick, uint stateHistoryTick);

        /// <summary>
        /// Its payload is a list of already built messages, sent with the state ack ticks.
        /// </summary>
        NetworkMessage CreateStateWindow(PlayerId sender, uint stateAckAck, uint stateAckTick, uint stateHistoryTick, int roundId, List<NetworkMessage> stateMessages, MessageQueue messageQueue, uint compressedDataSize, byte[] compressedData);

        NetworkMessage CreateVoiceData(PlayerId sender, uint compressedDataSize, byte[] compressedData);
    }
}
