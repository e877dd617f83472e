/*
 * Builds each kind of network message from plain arguments and turns received bytes back into the
 * matching message object. ReadMessage reads the leading type byte that every Serialize writes
 * first, then hands the rest of the reader to the constructor of the class that owns that type.
 * Classes that cover several types receive the type, so they know which variant they are reading.
 * The Create methods fill only the fields a given message uses and pass empty ids, nulls, zeros or
 * SessionState.None for the rest. A type produced by a Create method is read back by the case for
 * the same class in ReadMessage, so the two must be kept in step whenever a type moves between
 * classes.
 */
using System;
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
    /// Builds the game's network messages and reads received ones back by their type byte.
    /// </summary>
    public class NetworkMessageFactory : INetworkMessageFactory
    {
        /// <summary>
        /// Reads the type byte and then the message of that type.
        /// </summary>
        public NetworkMessage ReadMessage(PlayerId sender, BinaryReader reader, IPresenceFactory presenceFactory)
        {
            // Any byte casts to the enum without error, so an undefined value is not caught here
            // but falls through to the default case.
            NetworkMessageType messageType = (NetworkMessageType)reader.ReadByte();
            switch (messageType)
            {
                case NetworkMessageType.GameState:
                case NetworkMessageType.LobbyState:
                case NetworkMessageType.SettingsChange:
                    // These three types share one class, which receives the type so it knows which
                    // of the three it is reading.
                    return new RoundStateNetworkMessage(messageType, sender, reader);

                case NetworkMessageType.SlotChange:
                    // Classes with a single type are constructed without one, since their
                    // constructors set it themselves.
                    return new SlotChangeNetworkMessage(sender, reader);

                case NetworkMessageType.MatchAction:
                    return new MatchActionNetworkMessage(sender, reader);

                case NetworkMessageType.RemoveProfile:
                    return new RemoveProfileNetworkMessage(sender, reader);

                case NetworkMessageType.PlayerOutOfSync:
                    return new PlayerOutOfSyncNetworkMessage(sender, reader);

                case NetworkMessageType.Introduction:
                case NetworkMessageType.IntroductionWithData:
                    // The type is passed on because it alone tells the reading constructor whether
                    // an additional data array follows.
                    return new IntroductionNetworkMessage(messageType, sender, reader);

                case NetworkMessageType.InputWindow:
                case NetworkMessageType.InputWindowWithVoiceData:
                case NetworkMessageType.InputWindowWithGameState:
                case NetworkMessageType.InputWindowWithVoiceDataAndGameState:
                case NetworkMessageType.InputWindowWithStats:
                    // All five variants share one wire layout. This factory and the presence
                    // factory are passed on because the input window's constructor hands both to
                    // the MessageQueue it reads from the same stream.
                    return new InputWindowNetworkMessage(messageType, sender, reader, this, presenceFactory);

                case NetworkMessageType.StateWindow:
                case NetworkMessageType.StateWindowWithVoiceData:
                    // State windows get both factories as well, as they also carry a message
                    // queue.
                    return new StateWindowNetworkMessage(messageType, sender, reader, this, presenceFactory);

                case NetworkMessageType.VoiceData:
                    return new VoiceDataNetworkMessage(sender, reader);

                case NetworkMessageType.NetworkCreateSession:
                case NetworkMessageType.NetworkJoinSession:
                case NetworkMessageType.NetworkLeaveSession:
                case NetworkMessageType.NetworkSessionConnected:
                case NetworkMessageType.NetworkSessionDisconnected:
                case NetworkMessageType.NetworkSessionDataChange:
                case NetworkMessageType.NetworkSessionMemberChange:
                case NetworkMessageType.NetworkSessionRankChange:
                    // Session-level events share one class and differ only by the type passed in.
                    return new NetworkSessionNetworkMessage(messageType, sender, reader);

                // Host change is read as a player message, not as a session one, which matches
                // CreateNetworkSessionHostChange building a NetworkPlayerNetworkMessage.
                case NetworkMessageType.NetworkSessionHostChange:
                case NetworkMessageType.NetworkPlayerConnected:
                case NetworkMessageType.NetworkPlayerDisconnected:
                case NetworkMessageType.NetworkPlayerDataChange:
                    return new NetworkPlayerNetworkMessage(messageType, sender, reader);

                case NetworkMessageType.NetworkPresenceChange:
                    // The presence factory is needed here to rebuild the presence data from the
                    // stream.
                    return new PresenceNetworkMessage(sender, reader, presenceFactory);

                case NetworkMessageType.NetworkChatStart:
                case NetworkMessageType.NetworkChatAddPlayer:
                case NetworkMessageType.NetworkChatRemovePlayer:
                case NetworkMessageType.NetworkChatPlayerIsTalking:
                case NetworkMessageType.NetworkChatPlayerIsQuiet:
                case NetworkMessageType.NetworkChatPlayerIsMuted:
                    return new ChatNetworkMessage(messageType, sender, reader);

                case NetworkMessageType.EventGameStart:
                case NetworkMessageType.EventGameStop:
                    return new EventNetworkMessage(messageType, sender, reader);

                case NetworkMessageType.AddScore:
                    return new NetworkScoreNetworkMessage(sender, reader);

                case NetworkMessageType.QueryScores:
                case NetworkMessageType.QueryScoresCancel:
                    return new QueryScoresNetworkMessage(messageType, sender, reader);

                case NetworkMessageType.NetworkScoreList:
                    return new NetworkScoreListNetworkMessage(sender, reader);

                default:
                    // The other types belong to other protocols; this game neither sends nor
                    // reads them.
                    throw new NotSupportedException(messageType.ToString());
            }
        }

        public NetworkMessage CreateNetworkCreateSession(PlayerId[] players, int[] ranks, NetworkSessionSettings settings)
        {
            // Sender, session id and host are all empty; only the players, their ranks and the
            // settings are filled.
            return new NetworkSessionNetworkMessage(NetworkMessageType.NetworkCreateSession, PlayerId.Empty, SessionId.Empty, PlayerId.Empty, players, null, ranks, 0, settings, SessionState.None, 0);
        }

        public NetworkMessage CreateNetworkJoinSession(SessionId sessionId, PlayerId[] players, int[] ranks)
        {
            // A join names the session id along with players and ranks, but carries no settings
            // and a player limit of 0.
            return new NetworkSessionNetworkMessage(NetworkMessageType.NetworkJoinSession, PlayerId.Empty, sessionId, PlayerId.Empty, players, null, ranks, 0, null, SessionState.None, 0);
        }

        public NetworkMessage CreateNetworkLeaveSession(SessionId sessionId, PlayerId[] players)
        {
            // A leave carries the session id and the leaving players, with no ranks or settings.
            return new NetworkSessionNetworkMessage(NetworkMessageType.NetworkLeaveSession, PlayerId.Empty, sessionId, PlayerId.Empty, players, null, null, 0, null, SessionState.None, 0);
        }

        public NetworkMessage CreateNetworkSessionDataChange(PlayerId host, int maxNetworkPlayers, NetworkSessionSettings settings)
        {
            // Fills only the host, the network player limit and the settings; the player and rank
            // arrays stay null.
            return new NetworkSessionNetworkMessage(NetworkMessageType.NetworkSessionDataChange, PlayerId.Empty, SessionId.Empty, host, null, null, null, maxNetworkPlayers, settings, SessionState.None, 0);
        }

        public NetworkMessage CreateNetworkSessionHostChange(PlayerId host)
        {
            // Built as a player message, so it must stay in the NetworkPlayerNetworkMessage group
            // in ReadMessage.
            return new NetworkPlayerNetworkMessage(NetworkMessageType.NetworkSessionHostChange, PlayerId.Empty, 0, host, null, 0, 0, null);
        }

        public NetworkMessage CreateNetworkSessionMemberChange(int maxNetworkPlayers)
        {
            // Only the network player limit is filled.
            return new NetworkSessionNetworkMessage(NetworkMessageType.NetworkSessionMemberChange, PlayerId.Empty, SessionId.Empty, PlayerId.Empty, null, null, null, maxNetworkPlayers, null, SessionState.None, 0);
        }

        public NetworkMessage CreateNetworkSessionRankChange(PlayerId[] players, int[] ranks)
        {
            // Players and ranks are passed side by side, with no session id or settings.
            return new NetworkSessionNetworkMessage(NetworkMessageType.NetworkSessionRankChange, PlayerId.Empty, SessionId.Empty, PlayerId.Empty, players, null, ranks, 0, null, SessionState.None, 0);
        }

        public NetworkMessage CreateNetworkPresenceChange(PlayerId player, PresenceData presenceData)
        {
            return new PresenceNetworkMessage(player, presenceData);
        }

        public NetworkMessage CreateEventGameStart(ModeType modeType)
        {
            // A start event carries the mode and an empty winner; a stop event carries the
            // reverse.
            return new EventNetworkMessage(NetworkMessageType.EventGameStart, modeType, PlayerId.Empty);
        }

        /// <summary>
        /// The mode is not part of a stop event and is sent as the first mode.
        /// </summary>
        public NetworkMessage CreateEventGameStop(PlayerId lastWinner)
        {
            return new EventNetworkMessage(NetworkMessageType.EventGameStop, default(ModeType), lastWinner);
        }

        public NetworkMessage CreateChatStart(PlayerId[] players)
        {
            // Chat start takes the whole player list, while the single-player chat messages below
            // share the class and differ only by their type.
            return new ChatNetworkMessage(players);
        }

        public NetworkMessage CreateChatAddPlayer(PlayerId player)
        {
            return new ChatNetworkMessage(NetworkMessageType.NetworkChatAddPlayer, player);
        }

        public NetworkMessage CreateChatRemovePlayer(PlayerId player)
        {
            return new ChatNetworkMessage(NetworkMessageType.NetworkChatRemovePlayer, player);
        }

        /// <summary>
        /// A player who is unmuted is quiet until voice from them arrives.
        /// </summary>
        public NetworkMessage CreateChatMutePlayer(PlayerId player, bool isMuted)
        {
            return new ChatNetworkMessage(isMuted ? NetworkMessageType.NetworkChatPlayerIsMuted : NetworkMessageType.NetworkChatPlayerIsQuiet, player);
        }

        public NetworkMessage CreateNetworkScoreAdd(PlayerId player, int character, PlatformServicesType platformType, ScoreboardId scoreboardId, int rank, int score)
        {
            return new NetworkScoreNetworkMessage(player, character, platformType, scoreboardId, rank, score);
        }

        public NetworkMessage CreateNetworkQueryScores(PlayerId player, ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageOffset, int pageSize)
        {
            // The query and its cancel take the same arguments, and only the type tells them
            // apart.
            return new QueryScoresNetworkMessage(NetworkMessageType.QueryScores, player, scoreboardId, scoreboardType, pageOffset, pageSize);
        }

        public NetworkMessage CreateNetworkQueryScoresCancel(PlayerId player, ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageOffset, int pageSize)
        {
            return new QueryScoresNetworkMessage(NetworkMessageType.QueryScoresCancel, player, scoreboardId, scoreboardType, pageOffset, pageSize);
        }

        public NetworkMessage CreateNetworkScoreList(ScoreboardResultState scoreboardResultState, List<NetworkScoreNetworkMessage> scores, ScoreboardId scoreboardId, ScoreboardType scoreboardType)
        {
            return new NetworkScoreListNetworkMessage(scoreboardResultState, scores, scoreboardId, scoreboardType);
        }

        public NetworkMessage CreateGameState(PlayerId sender, AvatarType? activeAvatar, PlayerId lastWinner, byte taunt, PlayerId[] playerIds, int handicapFloor, List<int> seeds, int[] scores, ModeType modeType, MatchModeLimitSettings matchModeLimitSettings, PuzzleSettings puzzleSettings, RoundSettings roundSettings, int roundId, int gameStartRoundId)
        {
            // A game state fills every round field, and its closed-slot argument stays null
            // because only settings changes carry one.
            return new RoundStateNetworkMessage(NetworkMessageType.GameState, sender, activeAvatar, lastWinner, taunt, playerIds, handicapFloor, seeds, scores, modeType, matchModeLimitSettings, puzzleSettings, roundSettings, roundId, gameStartRoundId, null);
        }

        /// <summary>
        /// A lobby state carries no taunt; the receiver keeps the one of the round that ended.
        /// </summary>
        public NetworkMessage CreateLobbyState(PlayerId sender, AvatarType? activeAvatar, PlayerId lastWinner, int[] scores, int roundId)
        {
            // Player ids, seeds and settings are null and the mode is the default; only the
            // avatar, winner, scores and round id are filled.
            return new RoundStateNetworkMessage(NetworkMessageType.LobbyState, sender, activeAvatar, lastWinner, 0, null, 0, null, scores, default(ModeType), null, null, null, roundId, 0, null);
        }

        public NetworkMessage CreateSettingsChange(PlayerId sender, bool[] closedSlots, ModeType modeType, MatchModeLimitSettings matchModeLimitSettings)
        {
            // Carries the closed slots, mode and limits, with no avatar, winner, scores, round id
            // or settings for puzzles and rounds.
            return new RoundStateNetworkMessage(NetworkMessageType.SettingsChange, sender, null, PlayerId.Empty, 0, null, 0, null, null, modeType, matchModeLimitSettings, null, null, 0, 0, closedSlots);
        }

        public NetworkMessage CreateSlotChange(PlayerId sender, PlayerId[] playerIds, int[] characters, int[] roundJoined)
        {
            return new SlotChangeNetworkMessage(sender, playerIds, characters, roundJoined);
        }

        public NetworkMessage CreateMatchAction(PlayerId sender, PlayerId sourcePlayer, PlayerId targetPlayer, int targetSlot, uint tick, MatchActionType matchActionType, byte[] gameState, int[] scores, int roundId, int additionalInfo1, int additionalInfo2)
        {
            return new MatchActionNetworkMessage(sender, sourcePlayer, targetPlayer, targetSlot, tick, matchActionType, gameState, scores, roundId, additionalInfo1, additionalInfo2);
        }

        public NetworkMessage CreateRemoveProfile(PlayerId sender, PlayerId player)
        {
            return new RemoveProfileNetworkMessage(sender, player);
        }

        public NetworkMessage CreatePlayerOutOfSync(PlayerId sender, PlayerId player, uint tick, int roundId, bool isLengthProblem, byte position, byte localValue, byte networkValue)
        {
            return new PlayerOutOfSyncNetworkMessage(sender, player, tick, roundId, isLengthProblem, position, localValue, networkValue);
        }

        public NetworkMessage CreateIntroduction(PlayerId sender, PlayerId player, int character, bool hasSlot, bool isReady, int roundJoined, PlatformServicesType platformServicesType, int slot, int experience, int handicap, int unlockedAvatars, byte[] additionalData)
        {
            // The constructor picks Introduction or IntroductionWithData depending on whether
            // additionalData is null; the caller does not choose.
            return new IntroductionNetworkMessage(sender, player, character, hasSlot, isReady, roundJoined, platformServicesType, slot, experience, handicap, unlockedAvatars, additionalData);
        }

        public NetworkMessage CreateInputWindow(PlayerId sender, PlayerId player, int roundId, uint ackAck, uint ackTick, uint historyTick, HistoryAck[] historyAcks, HistoryWindow[] historyWindows, RowRequest[] rowRequests, MessageQueue messageQueue, uint compressedDataSize, byte[] compressedData, PlayerId gameStatePlayer, byte[] gameState, int[] scores, uint stateAckAck, uint stateAckTick, uint stateHistoryTick)
        {
            // No type is chosen here; the InputWindowNetworkMessage constructor derives it from
            // compressedDataSize, gameState and scores.
            return new InputWindowNetworkMessage(sender, player, roundId, ackAck, ackTick, historyTick, historyAcks, historyWindows, rowRequests, messageQueue, compressedDataSize, compressedData, gameStatePlayer, gameState, scores, stateAckAck, stateAckTick, stateHistoryTick);
        }

        public NetworkMessage CreateStateWindow(PlayerId sender, uint stateAckAck, uint stateAckTick, uint stateHistoryTick, int roundId, List<NetworkMessage> stateMessages, MessageQueue messageQueue, uint compressedDataSize, byte[] compressedData)
        {
            return new StateWindowNetworkMessage(sender, stateAckAck, stateAckTick, stateHistoryTick, roundId, stateMessages, messageQueue, compressedDataSize, compressedData);
        }

        public NetworkMessage CreateVoiceData(PlayerId sender, uint compressedDataSize, byte[] compressedData)
        {
            // Sends voice on its own, whereas input windows carry voice inside themselves when
            // they have some.
            return new VoiceDataNetworkMessage(sender, compressedDataSize, compressedData);
        }
    }
}
