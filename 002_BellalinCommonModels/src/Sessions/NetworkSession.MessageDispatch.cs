/*
 * Routes incoming network messages to per-type handlers on the session and applies host-sent round
 * state to local settings, players and session flags. HandleMessage is the entry point: it drops
 * messages unless the session is idle or connected, and before a valid SessionId exists it reacts
 * only to connect and disconnect results. Game-state messages from the host are split by session
 * state into join-in-progress, game-start and round-change paths. These paths write shared fields
 * such as desiredGameSessionState, desiredRoundId, gameStartRoundId and inProgressSettings, which
 * UpdateToLobby later reads and clears. OnHistoryAction turns one remote history entry into queued
 * match actions and scheduled controller actions, each keyed by a fresh history tick.
 */
using System;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Matches.Targeters;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Sessions {
    public partial class NetworkSession : ISession, IDisposable {

        /// <summary>
        /// Messages that arrive while the session is neither idle (None) nor connected are ignored
        /// entirely.
        /// </summary>
        private void HandleMessage(NetworkMessage networkMessage) {

            // ReSharper disable once InvertIf
            if (SessionState == SessionState.None || IsSessionConnected) {
                // Once a valid SessionId exists, every gameplay and session type is dispatched;
                // each message type is paired with the concrete message class it is cast to with
                // "as".
                if (SessionId.IsValid()) {
                    switch (networkMessage.MessageType) {
                    case NetworkMessageType.GameState:
                        OnGameStateMessage(networkMessage as RoundStateNetworkMessage);
                        break;

                    case NetworkMessageType.InputWindow:
                    case NetworkMessageType.InputWindowWithVoiceData:
                    case NetworkMessageType.InputWindowWithGameState:
                    case NetworkMessageType.InputWindowWithVoiceDataAndGameState:
                    case NetworkMessageType.InputWindowWithStats:
                        OnInputWindowMessage(networkMessage as InputWindowNetworkMessage);
                        break;

                    case NetworkMessageType.Introduction:
                    case NetworkMessageType.IntroductionWithData:
                        OnIntroductionMessage(networkMessage as IntroductionNetworkMessage);
                        break;

                    case NetworkMessageType.LobbyState:
                        OnLobbyState(networkMessage as RoundStateNetworkMessage);
                        break;

                    case NetworkMessageType.MatchAction:
                        OnMatchActionMessage(networkMessage as MatchActionNetworkMessage);
                        break;

                    case NetworkMessageType.NetworkChatPlayerIsTalking:
                    case NetworkMessageType.NetworkChatPlayerIsQuiet:
                    case NetworkMessageType.NetworkChatPlayerIsMuted:
                        OnNetworkChatVoiceState(networkMessage as ChatNetworkMessage);
                        break;

                    case NetworkMessageType.NetworkPlayerConnected:
                        // Connection and disconnection unpack the sender and machine or host
                        // fields here instead of passing the whole message on.
                        NetworkPlayerNetworkMessage connectedMessage =
                            networkMessage as NetworkPlayerNetworkMessage;
                        OnNetworkPlayerConnected(connectedMessage.Sender,
                            connectedMessage.MachineId);
                        break;

                    case NetworkMessageType.NetworkPlayerDataChange:
                        OnNetworkProfileUpdated(networkMessage as NetworkPlayerNetworkMessage);
                        break;

                    case NetworkMessageType.NetworkPlayerDisconnected:
                        NetworkPlayerNetworkMessage disconnectMessage =
                            networkMessage as NetworkPlayerNetworkMessage;
                        OnNetworkPlayerDisconnected(disconnectMessage.Sender,
                            disconnectMessage.Host);
                        break;

                    case NetworkMessageType.NetworkSessionDataChange:
                        OnNetworkSessionDataUpdated(networkMessage as NetworkSessionNetworkMessage);
                        break;

                    case NetworkMessageType.NetworkSessionHostChange:
                        OnNetworkHostUpdated((networkMessage as NetworkPlayerNetworkMessage).Host);
                        break;

                    case NetworkMessageType.RemoveProfile:
                        OnRemoveProfileMessage(networkMessage as RemoveProfileNetworkMessage);
                        break;

                    case NetworkMessageType.SettingsChange:
                        OnSettingsChangeMessage(networkMessage as RoundStateNetworkMessage);
                        break;

                    case NetworkMessageType.SlotChange:
                        OnSlotChangeMessage(networkMessage as SlotChangeNetworkMessage);
                        break;

                    case NetworkMessageType.StateWindow:
                    case NetworkMessageType.StateWindowWithVoiceData:
                        OnStateWindowMessage(networkMessage as StateWindowNetworkMessage);
                        break;

                    case NetworkMessageType.VoiceData:
                        OnVoiceDataMessage(networkMessage as VoiceDataNetworkMessage);
                        break;

                    // A disconnect report is handled both before and after the session id is
                    // valid, so a failure is reported in either phase.
                    case NetworkMessageType.NetworkSessionDisconnected:
                        {
                            var message = networkMessage as NetworkSessionNetworkMessage;

                            OnNetworkSessionFailed(message.Error, message.ErrorCode);
                        }
                        break;
                    }
                } else {
                    // Without a valid SessionId, only the connect result and the disconnect report
                    // are handled; every other type is dropped until connection finishes.
                    switch (networkMessage.MessageType) {
                    case NetworkMessageType.NetworkSessionConnected: {
                        var message = networkMessage as NetworkSessionNetworkMessage;

                        OnNetworkSessionConnected(message);
                        break;
                    }

                    case NetworkMessageType.NetworkSessionDisconnected: {
                        var message = networkMessage as NetworkSessionNetworkMessage;

                        OnNetworkSessionFailed(message.Error, message.ErrorCode);
                        break;
                    }
                    }
                }
            }
        }

        /// <summary>
        /// Only the host's game state is acted on. A session that is not yet connected joins a game
        /// already running, a session in the lobby starts a game, and a session in game changes
        /// rounds; any other state ignores the message.
        /// </summary>
        private void OnGameStateMessage(RoundStateNetworkMessage message) {
            IPlayerProfile senderProfile = GetProfile(message.Sender);

            if (senderProfile != null && HostProfile.PlayerId == senderProfile.PlayerId) {

                if (!IsSessionConnected) {
                    OnGameInProgressMessage(message);
                } else if (InLobby) {
                    OnGameStartMessage(message);
                } else if (SessionState == SessionState.InGame)
                    OnRoundChangeMessage(message);
            }
        }

        /// <summary>
        /// Re-checks that the sender is the host, because this method is reached without that check
        /// only through its caller.
        /// </summary>
        private void OnGameInProgressMessage(RoundStateNetworkMessage message) {
            IPlayerProfile senderProfile = GetProfile(message.Sender);

            if (senderProfile != null && HostProfile.PlayerId == senderProfile.PlayerId) {
                ActiveAvatar = message.ActiveAvatar;
                lastWinner = message.LastWinner;
                lastTaunt = message.Taunt;

                bool modeChange = false;

                // On a mode mismatch, the mode settings are taken from MatchModesAvailable indexed
                // by the integer value of the mode type, so that list's order must match the enum.
                // The targeter is then rebuilt from the new settings.
                if (Settings.MatchModeSettings.ModeType != message.ModeType) {
                    Settings.MatchModeSettings = Settings.MatchModesAvailable[(int)message.ModeType];
                    Settings.MatchPlayerSettings.OnlineSession = true;

                    networkSimulationTargeter.SimulationTargeter =
                        SimulationTargeterFactory.GetSimulationTargeter(Settings);

                    modeChange = true;
                }

                // Limit settings are merged into the current mode's limits, so this must run after
                // any mode switch above or it would update the old mode.
                if (message.MatchModeLimitSettings != null) {
                    Settings.MatchModeSettings.MatchLimitSetting.UpdateTo(
                        message.MatchModeLimitSettings, null);
                }

                // Host puzzle settings replace local ones and their position is kept for joining
                // mid-game. With no puzzle settings, a mode switch resets to defaults so puzzle
                // state from the old mode is not carried over.
                if (message.PuzzleSettings != null) {
                    Settings.PuzzleSettings = message.PuzzleSettings;
                    joinInProgressPuzzlePosition = Settings.PuzzleSettings.PuzzlePosition;
                }

                // ReSharper disable once ConvertIfStatementToElseIfStatement
                else if (modeChange)
                    Settings.PuzzleSettings = new PuzzleSettings();

                // A joining client takes GameStartRoundId from the message, while a normal game
                // start uses the message's RoundId, because here the current round may be later
                // than the one the game began on.
                gameStartRoundId = message.GameStartRoundId;
                HandicapFloor = message.HandicapFloor;

                // The desired state and round are only recorded here; SessionState itself is not
                // changed by this method.
                desiredGameSessionState = SessionState.InGame;
                desiredRoundId = message.RoundId;

                HasGameStarted = true;
                roundActuallySetup = true;
                roundActuallyStarted = true;

                ShowStatsPostGame = true;

                // The snapshot is kept so UpdateToLobby can apply its scores once the game ends.
                inProgressSettings = message;

                UpdatePlayersFromProfiles(false);
            }
        }

        private void OnGameStartMessage(RoundStateNetworkMessage message) {
            IPlayerProfile senderProfile = GetProfile(message.Sender);

            if (senderProfile != null && HostProfile.PlayerId == senderProfile.PlayerId) {
                // Each pending swap pair raises a defeat action for player One: Defeat when Two is
                // true, DefeatAll otherwise. Pairs whose player is not found, or that arrive when
                // MatchAction has no subscribers, produce nothing.
                foreach (var swapping in pendingSwappingPlayers) {
                    if (MatchAction != null) {
                        IPlayer player = GetPlayer(swapping.One);

                        if (player != null) {
                            MatchAction action = new MatchAction((swapping.Two) ? MatchActionType.Defeat : MatchActionType.DefeatAll, 0, null, null, player, null, 0, 0);
                            MatchAction(this, new MatchActionEventArgs(action, roundId));
                        }
                    }
                }

                // The list is cleared in all cases, so swaps are never replayed at a later game
                // start.
                pendingSwappingPlayers.Clear();

                // Seeds are matched to players by index up to the shorter list; with 3 seeds and 4
                // players, player 3 keeps its previous seed.
                for (int i = 0; i < message.Seeds.Count && i < players.Count; i++) {
                    players[i].RandomHelperFactory.SetIncrementingSeed(message.Seeds[i]);
                }

                // Match and round stats are reset for every player, robots included, before the
                // round id changes.
                for (int i = 0; i < players.Count; i++)
                {
                    IPlayer player = players[i];
                    player.Stats.ResetMatchStats();
                    player.Stats.ResetRoundStats();
                }

                gameStartRoundId = message.RoundId;
                HandicapFloor = message.HandicapFloor;

                // The round id is advanced before host limits and puzzle settings are applied, so
                // anything reacting to the round change still sees the previous settings.
                UpdateRoundId(RoundChangeReason.GameStart, message.RoundId);

                if (message.MatchModeLimitSettings != null) {
                    Settings.MatchModeSettings.MatchLimitSetting.UpdateTo(
                        message.MatchModeLimitSettings, null);
                }

                if (message.PuzzleSettings != null) {
                    Settings.PuzzleSettings = message.PuzzleSettings;
                }

                desiredGameSessionState = SessionState.InGame;
                // desiredRoundId is cleared because the round was applied directly above, unlike
                // the join-in-progress path, which only records it.
                desiredRoundId = null;

                SessionState = SessionState.InGame;

                FinishedEarly = false;

                /* Send an event to begin the key frame life for disconnected players */
                Bellalin.Common.Models.Network.Messages.NetworkMessage networkMessage =
                    networkMessageFactory.CreateEventGameStart(Settings.MatchModeSettings.ModeType);
                // A game-start event carrying the mode type is sent to the service each time a
                // game starts.
                networkTransport.SendServiceMessage(networkMessage);

                if (RoundChange != null)
                    RoundChange(this,
                        new RoundChangeEventArgs(RoundChangeType.GameStart, null, 0, message.RoundId));
            }
        }

        /// <summary>
        /// Resets ready state for human players only; robots keep their confirmation.
        /// </summary>
        private void ClearAllPlayerReady() {
            for (int i = 0; i < players.Count; i++) {
                IPlayer player = players[i];

                if (!player.PlayerTypeForDisplay.IsRobot()) {
                    player.Unconfirm();

                    if (player.Profile is INetworkProfile profile)
                        profile.IsReady = false;

                    // localPlayerStates is indexed with the same i as players, so both lists must
                    // have the same length and order.
                    if (localPlayerStates[i].Profile != null) {
                        localPlayerStates[i].Profile.IsReady = false;
                        localPlayerStates[i].UpdateIsReady();
                    }
                }
            }
        }

        private void UpdateToLobby() {
            // Scores from a join-in-progress snapshot are applied once and the snapshot dropped,
            // so a later return to the lobby does not apply them again.
            if (inProgressSettings != null) {
                ApplyRemoteStats(inProgressSettings.Scores, false);
                inProgressSettings = null;
            }

            SessionState = SessionState.InLobby;

            desiredGameSessionState = SessionState.InLobby;
            desiredRoundId = null;

            ClearAllPlayerReady();

            UpdatePlayersFromProfiles(false);
        }

        /// <summary>
        /// Acts only when the profile maps to a player whose local controller is a network
        /// controller. Each scheduled step pre-increments the profile's HistoryTick, and the new
        /// tick becomes the id shared by the queued match action and the controller schedule. With
        /// the tick at 10, a BonusCheckpoint entry that also has PlayerStarted and a non-None
        /// Action yields ids 11, 12 and 13 in that order.
        /// </summary>
        private void OnHistoryAction(INetworkProfile profile,
            HistoryAction message) {
            IPlayer player = GetPlayer(profile);


            if (player != null && player.LocalController is INetworkController controller) {
                // The checkpoint waits for animation to finish unless the player has started, in
                // which case it runs with no constraint.
                if (HistoryType.BonusCheckpoint == message.HistoryType) {
                    uint id = ++profile.PlayerHistory.HistoryTick;

                    MatchActionNetworkMessage networkMessage =
                        networkMessageFactory.CreateMatchAction(
                            HostProfile.PlayerId, PlayerId.Empty, profile.PlayerId, 0, id,
                            MatchActionType.BonusCheckpoint, null, null, roundId,
                            message.AdditionalInfo1, message.AdditionalInfo2) as MatchActionNetworkMessage;

                    matchActionsPending.Add(networkMessage);

                    controller.ScheduleAction(id, ActionType.None,
                        message.PlayerStarted
                            ? InputConstraint.None
                            : InputConstraint.NotAnimating);
                }

                // PlayerStarted queues a HasData action, and its scheduled step runs only once the
                // board is empty.
                if (message.PlayerStarted) {
                    uint id = ++profile.PlayerHistory.HistoryTick;

                    MatchActionNetworkMessage networkMessage =
                        networkMessageFactory.CreateMatchAction(
                            HostProfile.PlayerId, PlayerId.Empty, profile.PlayerId, 0, id,
                            MatchActionType.HasData, null, null, roundId, 0, 0) as MatchActionNetworkMessage;

                    matchActionsPending.Add(networkMessage);

                    /* Special case, player started action but no data for this pieceId yet */
                    controller.ScheduleAction(id, ActionType.None, InputConstraint.BoardEmpty);
                }

                // The first playing action uses a tick and a schedule but queues no match action.
                if (message.FirstPlayingAction) {
                    uint id = ++profile.PlayerHistory.HistoryTick;

                    controller.ScheduleAction(id, ActionType.None, InputConstraint.NotAnimating);

                }


                // Any concrete action is scheduled last among the common steps, so it follows the
                // checkpoint, start and first-play steps.
                if (message.Action != ActionType.None) {
                    uint id = ++profile.PlayerHistory.HistoryTick;

                    controller.ScheduleAction(id, message.Action, InputConstraint.None);
                }

                // Type-specific steps follow the common ones and take the next ticks.
                switch (message.HistoryType) {

                    case HistoryType.PlayerDefeated:
                        // In BeatYourScore mode, the final score carried in AdditionalInfo1 is
                        // recorded as a stat; this uses no tick and schedules nothing.
                        if (Settings.MatchModeSettings.ModeType == Games.Modes.ModeType.BeatYourScore)
                        {
                            int finalScore = message.AdditionalInfo1;
                            player.Stats.Set(StatType.ScoreGreaterThanLowestScore, finalScore);
                        }

                        break;

                    case HistoryType.AddRows: {
                            // An AddRows entry whose row count is zero or less uses no tick and
                            // schedules nothing.
                            if (message.AdditionalInfo1 > 0) {
                                uint id = ++profile.PlayerHistory.HistoryTick;

                                MatchActionNetworkMessage networkMessage =
                                    networkMessageFactory.CreateMatchAction(
                                        HostProfile.PlayerId, PlayerId.Empty, profile.PlayerId, 0, id,
                                        MatchActionType.AddRow, null, null, roundId,
                                        message.AdditionalInfo1, message.AdditionalInfo2) as MatchActionNetworkMessage;

                                matchActionsPending.Add(networkMessage);

                                controller.ScheduleAction(id,
                                    ActionType.None, InputConstraint.None);
                            }

                            break;
                        }

                    // Each puzzle segment always uses a tick and queues an AddPuzzleSegment action
                    // carrying both additional info values.
                    case HistoryType.AddPuzzleSegment: {
                        uint id = ++profile.PlayerHistory.HistoryTick;

                        MatchActionNetworkMessage networkMessage =
                            networkMessageFactory.CreateMatchAction(
                                HostProfile.PlayerId, PlayerId.Empty, profile.PlayerId, 0, id,
                                MatchActionType.AddPuzzleSegment, null, null, roundId,
                                message.AdditionalInfo1, message.AdditionalInfo2) as MatchActionNetworkMessage;

                        matchActionsPending.Add(networkMessage);

                        controller.ScheduleAction(id, ActionType.None, InputConstraint.None);
                        break;
                    }
                }
            }
        }
    }
}
