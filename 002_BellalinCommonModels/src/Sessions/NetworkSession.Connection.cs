/*
 * Runs the network side of a multiplayer session: connect success or failure, session data and
 * host changes, players joining, leaving or updating their profile, voice state, and teardown.
 * Transport messages enter through OnMessageReceived into HandleMessage, and the handlers here go
 * through AddProfile, RemoveProfile, UpdatePlayersFromProfiles and the host-change logic. A host
 * named before its profile exists is held in HostProfileDesired and applied once
 * OnNetworkPlayerConnected adds that player. Local changes are marked by incrementing
 * localStateTick, copying it into the state, settings or round ticks or a profile's
 * IntroductionTick, and setting newInputSinceLastNetworkMessage. Leaving sends a leave-session
 * service message for the local players and clears SessionId and the connecting flags.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Matches.Targeters;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Sessions {
    public partial class NetworkSession : ISession, IDisposable {
        /// <summary>
        /// Applies a host change reported by the network. Nothing happens when the named player is
        /// already host. If that player has no profile yet, the id is stored in HostProfileDesired,
        /// and OnNetworkPlayerConnected calls this method again once that profile is added.
        /// </summary>
        private void OnNetworkHostUpdated(PlayerId playerId) {
            if (playerId != HostProfile.PlayerId) {
                INetworkProfile profile = GetProfile(playerId) as INetworkProfile;
                if (profile == null) {
                    HostProfileDesired = playerId;
                } else {
                    {
                        // Read before HostProfile is replaced: true when the local player was not
                        // host. Only then, and only if the new host has a player, is a
                        // host-changed notification shown.
                        bool wasHost = !IsLocalPlayerHost;
                        HostProfileDesired = PlayerId.Empty;
                        HostProfile = profile;
                        hostPlayer = GetPlayer(HostProfile);
                        // The targeter keeps its own copy of the host flag, so it is refreshed
                        // here each time HostProfile changes.
                        networkSimulationTargeter.IsLocalPlayerHost = IsLocalPlayerHost;
                        UpdateHostReadiness();
                        if (wasHost && hostPlayer != null) {
                            Notification notification =
                                notificationFactory.CreateHostChangedNotification(hostPlayer);
                            notificationManager.AddNotification(notification);
                        }

                        // In the lobby, pending simulation swaps are settled. A new local host
                        // applies them itself and then empties the list. A non-host sends each one
                        // to the host as a reliable match action.
                        if (SessionState == SessionState.InLobby) {
                            if (IsLocalPlayerHost) {
                                // The new host's unlocks may differ, so modifiers it has not
                                // unlocked are switched off.
                                Settings.DisableLockedModifiers(HostProfile.UnlockableSettings.UnlockedModifiers);
                                foreach (var tuple in pendingSwappingPlayers) {
                                    // A swap whose player is no longer found is skipped. tuple.Two
                                    // picks the direction, the same flag that chooses
                                    // SwapSimulations or SwapSimulationsLeft in the branch below.
                                    IPlayer player = GetPlayer(tuple.One);
                                    if (player != null) {
                                        MoveSimulation(player, tuple.Two);
                                    }
                                }

                                pendingSwappingPlayers.Clear();
                            } else {
                                // Entries are sent but left in pendingSwappingPlayers; only the
                                // host branch above clears the list.
                                foreach (var tuple in pendingSwappingPlayers) {
                                    NetworkMessage message = networkMessageFactory.CreateMatchAction(LocalProfile.PlayerId,
                                        tuple.One, PlayerId.Empty, 0, 0, tuple.Two
                                            ? MatchActionType.SwapSimulations
                                            : MatchActionType.SwapSimulationsLeft, null, null, roundId, 0, 0);
                                    SendMessageReliable(message, HostProfile);
                                }
                            }
                        } else {
                            // Outside the lobby, a host change while the session is not connected
                            // ends it with the generic Error state.
                            if (!IsSessionConnected) {
                                CancelNetworkSessionWithError(SessionState.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a connect attempt. The session id from the message is stored and connectingTime is
        /// reset. UpdateFromNetwork then builds profiles, host and slots from the same message.
        /// </summary>
        private void OnNetworkSessionConnected(NetworkSessionNetworkMessage message) {
            hasSessionConnectedMessage = true;
            connectingTime = 0;
            SessionId = message.SessionId;
            connectSessionInProgress = false;
            UpdateFromNetwork(message);
        }

        /// <summary>
        /// Records a failed connect or session. Only the listed error states are kept as given; any
        /// other value collapses to SessionState.Error. For example, ErrorFull with code 5 leaves
        /// SessionState ErrorFull and ErrorCode 5, while SessionState.InGame passed as error would
        /// become Error with the same code.
        /// </summary>
        private void OnNetworkSessionFailed(SessionState error, int errorCode) {
            SessionState errorSessionState = SessionState.Error;
            switch (error) {
                case SessionState.ErrorBanned:
                case SessionState.ErrorDoesNotExist:
                case SessionState.ErrorFull:
                case SessionState.ErrorForcedOutOfSessionToJoinInvite:
                case SessionState.ErrorNoNetworkConnectivity:
                case SessionState.ErrorSuspended:
                case SessionState.ErrorNotAllowed:
                case SessionState.ErrorWrongVersion:
                    errorSessionState = error;
                    break;
            }
            ErrorCode = errorCode;
            SessionState = errorSessionState;
            SessionId = SessionId.Empty;
            connectSessionInProgress = false;
            hasSessionConnectedMessage = false;
        }

        /// <summary>
        /// Applies a session data change from the service. Settings are applied first with
        /// notifications on, which can cancel the session on a version mismatch.
        /// </summary>
        private void OnNetworkSessionDataUpdated(NetworkSessionNetworkMessage message) {
            UpdateLocalSettingsFromNetwork(message.Settings, true);
            int remoteMaxNetworkPlayers = message.MaxNetworkPlayers;
            if (remoteMaxNetworkPlayers != MaxNetworkPlayers) {
                // The remote limit is capped by the local MaxPlayers: a remote 8 with MaxPlayers 4
                // stores 4. When the remote value already equals MaxNetworkPlayers, no recompute
                // happens.
                MaxNetworkPlayers = Math.Min(remoteMaxNetworkPlayers, MaxPlayers);
            }

            // if we had no state yet or were connected when the update came
            if (SessionState == SessionState.None || IsSessionConnected)
                OnNetworkHostUpdated(message.Host);
        }

        /// <summary>
        /// Maps a chat voice message onto the sender's profile, setting VoiceState and
        /// NetworkVoiceState to the same value. Messages for unknown players are ignored. Any type
        /// other than the three voice types throws ArgumentException, so only those messages may be
        /// routed here.
        /// </summary>
        private void OnNetworkChatVoiceState(ChatNetworkMessage message) {
            INetworkProfile profile = GetProfile(message.Player) as INetworkProfile;
            if (profile != null) {
                VoiceState newState;
                switch (message.MessageType) {
                    case NetworkMessageType.NetworkChatPlayerIsMuted:
                        newState = VoiceState.Muted;
                        break;
                    case NetworkMessageType.NetworkChatPlayerIsQuiet:
                        newState = VoiceState.Quiet;
                        break;
                    case NetworkMessageType.NetworkChatPlayerIsTalking:
                        newState = VoiceState.Talking;
                        break;
                    default:
                        throw new ArgumentException("Unexpected VoiceState message type");
                }
                profile.VoiceState = newState;
                profile.NetworkVoiceState = newState;
            }
        }

        /// <summary>
        /// Handles a player joining. The profile is added first so that a host id waiting for this
        /// player in HostProfileDesired can be applied. Players are then rebuilt from profiles.
        /// AddProfile returns null when the local host had no free slot for a pending local joiner;
        /// in that case the per-player run below is skipped.
        /// </summary>
        private void OnNetworkPlayerConnected(PlayerId playerId, ulong machineId) {
            INetworkProfile profile = AddProfile(playerId, machineId, false);
            if (HostProfileDesired == playerId) {
                // Cleared before the call, because OnNetworkHostUpdated stores the id again if the
                // profile is still missing.
                HostProfileDesired = PlayerId.Empty;
                OnNetworkHostUpdated(playerId);
            }

            UpdatePlayersFromProfiles(false);
            if (profile != null) {
                RunUnsolicitedMessagesForPlayer(profile.PlayerId);
            }
        }

        /// <summary>
        /// A non-empty name is copied from the sender to every profile whose id is a child of the
        /// sender, robots excepted, so guests share their machine player's name. A null or empty
        /// name changes nothing. A picture is rebuilt only when RGBA data is present.
        /// </summary>
        private void OnNetworkProfileUpdated(NetworkPlayerNetworkMessage message) {
            INetworkProfile profile = GetProfile(message.Sender) as INetworkProfile;
            if (profile != null) {
                if (!String.IsNullOrEmpty(message.PlayerName)) {
                    // Update machine player as well as guest players
                    profile.UpdateName(message.PlayerName);
                    foreach (INetworkProfile otherProfile in profiles) {
                        if (otherProfile.PlayerId.IsChildOf(message.Sender)
                            && !otherProfile.PlayerId.PlayerType.IsRobot()) {
                            otherProfile.UpdateName(message.PlayerName);
                        }
                    }
                }

                if (message.Rgba != null) {
                    profile.Picture = pictureFactory.CreatePicture(message.Width, message.Height, message.Rgba);
                }
            }
        }

        /// <summary>
        /// Removes a departed player. If that player was host, the host id carried with the event
        /// becomes the new host, or is held in HostProfileDesired if its profile has not arrived.
        /// Players are rebuilt and ReturnToLobbyIfOnlyPlayer runs at the end, unless the session is
        /// cancelled first.
        /// </summary>
        private void OnNetworkPlayerDisconnected(PlayerId playerId, PlayerId host) {
            connectionManager.DisconnectUser(playerId);
            RemoveProfile(playerId);

            if (playerId == HostProfile.PlayerId) {
                PlayerId newHost = host;
                INetworkProfile hostProfile = GetProfile(newHost) as INetworkProfile;
                if (hostProfile == null) {
                    HostProfileDesired = newHost;
                } else {
                    HostProfileDesired = PlayerId.Empty;
                    HostProfile = hostProfile;
                    networkSimulationTargeter.IsLocalPlayerHost = IsLocalPlayerHost;
                    // Unlike OnNetworkHostUpdated, the cached hostPlayer keeps its previous value
                    // when the new host has no player yet.
                    IPlayer hostPlayer = GetPlayer(HostProfile);
                    if (hostPlayer != null) {
                        this.hostPlayer = hostPlayer;
                    }

                    UpdateHostReadiness();

                    // We're just now knowing that we've left the session, so add the
                    // local profile back in and update state accordingly
                    if (((int) LocalProfile.MultiplayerProfileState
                        & (int) MultiplayerProfileState.InPlayer) == 0) {
                        // A new local host gives itself a free slot, the current round as its
                        // first round, and unique characters. The local player then takes a new
                        // tick as its IntroductionTick, host or not.
                        if (IsLocalPlayerHost) {
                            localPlayerSeen = true;
                            LocalProfile.Slot = FindEmptySlot(true);
                            LocalProfile.FirstPlayedRoundId = roundId;
                            LocalProfile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
                            EnsureUniqueCharacters(LocalProfile, -1, false);
                        }
                        ++localStateTick;
                        localStateOnlyTick = localStateTick;
                        LocalProfile.IntroductionTick = localStateTick;
                    }

                    UpdateNetworkMaxPlayersFromLocal(true, true);

                    if (IsLocalPlayerHost && !IsSessionConnected) {
                        // this should only happen if this are connected by yourself
                        // and all others left/were forced onto others
                        if (profiles.Count == 1) {
                            // Alone in the session, the local host restarts at slot 0 in round 1,
                            // heads back to the lobby, and applies its own unlocks and
                            // online-legal match limits. If other profiles remain while not
                            // connected, the session is cancelled and the method returns before
                            // players are rebuilt.
                            LocalProfile.Slot = 0;
                            LocalProfile.FirstPlayedRoundId = 1;
                            LocalProfile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
                            desiredGameSessionState = SessionState.InLobby;
                            desiredRoundId = null;
                            roundId = 1;

                            Settings.DisableLockedModifiers(HostProfile.UnlockableSettings.UnlockedModifiers);
                            Settings.MatchModeSettings.MatchLimitSetting.EnsureLegalOnlineSettings();
                        } else {
                            CancelNetworkSessionWithError(SessionState.Error);
                            return;
                        }
                    } else if (IsLocalPlayerHost && InLobby) {
                        Settings.DisableLockedModifiers(HostProfile.UnlockableSettings.UnlockedModifiers);
                        ++localStateTick;
                        localStateOnlyTick = localStateTick;
                        localSettingsTick = localStateTick;
                        newInputSinceLastNetworkMessage = true;
                    }
                }
            }

            UpdatePlayersFromProfiles(false);
            ReturnToLobbyIfOnlyPlayer();
        }

        /// <summary>
        /// Stores the error as both the desired and current state, drops any pending round id, and
        /// leaves the network session. UpdateFromNetwork checks SessionState afterwards to stop
        /// further work.
        /// </summary>
        private void CancelNetworkSessionWithError(SessionState error) {
            desiredGameSessionState = error;
            desiredRoundId = null;
            SessionState = error;
            LeaveNetworkSesssion();
        }

        /// <summary>
        /// Returns the profile for playerId, creating or adopting one if needed. An existing
        /// profile only gets its machine id refreshed. Otherwise a profile waiting in
        /// pendingLocalPlayers, matched by the id of the tuple's second item, is adopted; failing
        /// that, a new network profile is created and reset. Returns null only when the local host
        /// adopts a pending player but has no empty slot.
        /// </summary>
        private INetworkProfile AddProfile(PlayerId playerId, ulong machineId, bool treatLocalAsGuest) {
            INetworkProfile profile = GetProfile(playerId) as INetworkProfile;
            if (profile != null) {
                // maybe in case of local jump-in/jump-out...
                profile.MachineId = machineId;
            } else {
                // check if pending connection
                bool wasGuest = false;
                foreach (Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> tuple in pendingLocalPlayers) {
                    if (tuple.Two.PlayerId == playerId) {
                        profile = tuple.Three;
                        break;
                    }
                }

                if (profile == null) {
                    profile = profileFactory.CreateNetworkProfile(playerId);
                    // Make sure that when we join a network session the state of the profile is clear before sending out
                    // player data to other participants
                    EnsureProfilePropertiesAreCleared(profile);
                } else {
                    if (IsLocalPlayerHost) {
                        int slot = FindEmptySlot(true);
                        // FindEmptySlot returns -1 for no room. The joiner is then removed from
                        // the service session, a rejection notification is shown, and its pending
                        // entry is dropped with IsJoining cleared.
                        if (slot == -1) {
                            NetworkMessage message = networkMessageFactory.CreateNetworkLeaveSession(SessionId, new PlayerId[] { playerId });
                            networkTransport.SendServiceMessage(message);
                            Notification notification = notificationFactory.CreatePlayerRejectedNotification();
                            notificationManager.AddNotification(notification);
                            Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> localTuple = null;
                            for (int i = 0; i < pendingLocalPlayers.Count; i++) {
                                if (pendingLocalPlayers[i].Two.PlayerId == playerId) {
                                    localTuple = pendingLocalPlayers[i];
                                    break;
                                }
                            }
                            if (localTuple != null) {
                                localTuple.One.IsJoining = false;
                                pendingLocalPlayers.Remove(localTuple);
                            }
                            return null;
                        }
                        profile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
                        profile.Slot = slot;
                        // The joiner takes the character already shown in its slot and the round
                        // from GetRoundForJoiningPlayer. The Slot and CharacterIndex flags are set
                        // along with the values.
                        profile.FirstPlayedRoundId = GetRoundForJoiningPlayer();
                        profile.CharacterIndex = players[slot].CharacterIndex;
                        profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
                    }

                    // For host and non-host alike, an adopted local profile takes a fresh tick as
                    // its IntroductionTick, marking it as new local state.
                    ++localStateTick;
                    localStateOnlyTick = localStateTick;
                    profile.IntroductionTick = localStateTick;
                    newInputSinceLastNetworkMessage = true;
                }

                profile.MachineId = machineId;
                // Both new and adopted profiles reach this point, so each starts not ready and
                // flagged InSession.
                profile.IsReady = false;
                profile.MultiplayerProfileState |= MultiplayerProfileState.InSession;

                // Voice state;
                if (playerId.HasParent) {
                    // Child ids get no voice support. A local child, when treatLocalAsGuest is
                    // set, takes its machine player's name if that profile exists, and is then
                    // treated as a guest below.
                    profile.VoiceState = VoiceState.NotSupported;
                    profile.NetworkVoiceState = VoiceState.NotSupported;

                    if (playerId.PlayerType == PlayerType.Local && treatLocalAsGuest) {
                        IPlayerProfile machinePlayer = GetProfile(playerId.ParentPlayer);
                        if (machinePlayer != null) {
                            profile.UpdateName(machinePlayer.Name);
                            wasGuest = true;
                        }
                    }
                } else {
                    // machine players act as a router for network audio
                    profile.VoiceState = VoiceState.Quiet;
                    profile.NetworkVoiceState = VoiceState.Quiet;
                }

                // When joining mid-game, the ack manager's NeedsStats flag is set, and the history
                // follows the current mode's puzzle-reset rule.
                if (SessionState == SessionState.InGame) {
                    profile.HistoryAckManager.NeedsStats = true;
                    profile.PlayerHistory.ResetPuzzleResetsBoard = Settings.MatchModeSettings.CanResetPuzzle;
                }

                // Added before UpdateGuestIds and UpdateMachineParentId run, so both see the new
                // profile in profiles.
                profiles.Add(profile);

                // There might have been another profile that matched our match profile, so we
                // can update that one now since we have a new profile to compare with.
                if (wasGuest) {
                    UpdateGuestIds(profile.PlayerId.ParentPlayer);
                }
            }

            // Runs for existing and new profiles alike; an existing profile has its
            // MachineParentId recomputed from the others.
            UpdateMachineParentId(profile, true);

            return profile;
        }

        /// <summary>
        /// Resets a profile to a blank state before it joins: membership flags, slot, rank, ticks,
        /// ack bookkeeping, queued messages, history and stats. Any voice channel is disposed and
        /// set to null. Local profiles are left muting the local machine.
        /// </summary>
        private void EnsureProfilePropertiesAreCleared(INetworkProfile profile) {
            profile.MultiplayerProfileState = MultiplayerProfileState.None;
            profile.Slot = 0;
            profile.InMenu = false;
            profile.LastRank = 0;
            if (profile.VoiceChannel != null) {
                profile.VoiceChannel.Dispose();
                profile.VoiceChannel = null;
            }
            if (profile.IsLocal) {
                profile.IsMutingLocalMachine = true;                
            }
            profile.HistoryAckManager.ClearAcks();
            profile.HistoryAckManager.IsStateAckAckNeeded = false;
            profile.HistoryAckManager.RowsFromPlayer = PlayerId.Empty;
            profile.HistoryAckManager.RowsTick = 0;
            profile.HistoryAckManager.RowsToAdd = 0;
            profile.HistoryAckManager.StateAckAck = 0;
            profile.HistoryAckManager.StateAckTick = 0;
            profile.HistoryAckManager.StateHistoryTick = 0;
            profile.HistoryAckManager.UnsolicitedAckAcks = 0;
            profile.IntroductionTick = 0;
            profile.FirstPlayedRoundId = 0;
            profile.LastTick = 0;
            profile.LocalStateHistoryTick = 0;
            profile.MessageQueue.ClearAllMessages();
            profile.PlayerHistory.RoundId = 0;
            profile.PlayerHistory.ClearHistory();
            profile.Stats.ResetRoundStats();
            profile.Stats.ResetMatchStats();
        }

        /// <summary>
        /// Decides whether a slot counts as closed by comparing the slot's player type with its
        /// profile's type, or the default type when there is no profile. A Local slot is closed
        /// unless it holds a Network profile. A Network slot is closed when it holds a Local or
        /// Closed profile, or a robot while treatBotSlotsAsClosed is set. A Closed slot is always
        /// closed. Any other slot type counts as closed only when it is a robot and
        /// treatBotSlotsAsClosed is set.
        /// </summary>
        private bool IsPlayerSlotClosed(IPlayer player) {
            // Will treat certain robots as closed depending on treatBotSlotAsClosed and if this has been violated/changed
            bool closed = false;
            PlayerType playerType = player.PlayerType;
            PlayerType inPlayerType = player.Profile == null ? default(PlayerType) : player.Profile.PlayerId.PlayerType;
            switch (playerType) {
                case PlayerType.Local:
                    if (inPlayerType != PlayerType.Network
                        ) {
                        closed = true;
                    }
                    break;
                case PlayerType.Network:
                    switch (inPlayerType) {
                        case PlayerType.Local:
                        case PlayerType.Closed:
                            closed = true;
                            break;
                        default:
                            if (treatBotSlotsAsClosed && inPlayerType.IsRobot()) {
                                closed = true;
                            }
                            break;
                    }
                    break;
                case PlayerType.Closed:
                    closed = true;
                    break;
                default:
                    if (treatBotSlotsAsClosed && playerType.IsRobot()) {
                        closed = true;
                    }
                    break;
            }
            return closed;
        }

        /// <summary>
        /// Copies session settings from the service. The version is stored before the mismatch
        /// check; a mismatch cancels with ErrorWrongVersion and skips the rest. Mode, online flag,
        /// puzzle settings and targeter are reset only when there is no session state and no
        /// pending round. Max players, privacy and the bot-slot rule come from the network only
        /// when the local player is not host; a local host keeps its own values.
        /// </summary>
        private void UpdateLocalSettingsFromNetwork(NetworkSessionSettings networkSessionSettings,
            bool showNotifications) {
            version = networkSessionSettings.Version;
            if (networkSessionSettings.VersionMismatch) {
                CancelNetworkSessionWithError(SessionState.ErrorWrongVersion);
                return;
            }

            ModeType newModeType = networkSessionSettings.ModeType;
            if (SessionState == SessionState.None && desiredRoundId == null) {
                // The enum value indexes MatchModesAvailable directly, so that list must be
                // ordered by ModeType.
                Settings.MatchModeSettings = Settings.MatchModesAvailable[(int) newModeType];
                Settings.MatchPlayerSettings.OnlineSession = true;
                Settings.PuzzleSettings = new PuzzleSettings();
                networkSimulationTargeter.SimulationTargeter =
                    SimulationTargeterFactory.GetSimulationTargeter(Settings);
            }

            int remoteMaxTotalPlayers = networkSessionSettings.MaxTotalPlayers;
            if (!IsLocalPlayerHost) {
                MaxPlayers = remoteMaxTotalPlayers;
            }

            bool openChanged = false;
            SessionPrivacy newSessionPrivacy = networkSessionSettings.SessionPrivacy;
            if (!IsLocalPlayerHost) {
                openChanged = sessionPrivacy != newSessionPrivacy;
                sessionPrivacy = newSessionPrivacy;
            }

            bool newTreatBotSlotsAsClosed = networkSessionSettings.TreatBotSlotsAsClosed;
            if (!IsLocalPlayerHost) {
                bool botSlotChanged = treatBotSlotsAsClosed != newTreatBotSlotsAsClosed;
                treatBotSlotsAsClosed = newTreatBotSlotsAsClosed;
                openChanged = openChanged || botSlotChanged;
            }
            // Open states are recomputed only when privacy or the bot-slot rule actually changed,
            // e.g. Public to FriendsOnly sets openChanged.
            if (openChanged) {
                UpdateOpenStates();
            }
        }

        /// <summary>
        /// Maintains MachineParentId, which groups profiles on one machine under a shared id. With
        /// addedProfile true, the profile takes the MachineParentId of the first other profile with
        /// the same MachineId, or its own id if none exists. With false, each profile pointing at
        /// this id is recomputed as if added. Example: A on machine 7 has parent A, so guest B
        /// joining on machine 7 gets A. If A is gone from profiles and this runs for A with false,
        /// B finds no other profile on machine 7 and becomes its own parent.
        /// </summary>
        private void UpdateMachineParentId(INetworkProfile profile, bool addedProfile) {
            if (addedProfile) {
                profile.MachineParentId = profile.PlayerId;
                foreach (INetworkProfile test in profiles) {
                    if (test.MachineId == profile.MachineId && test.PlayerId != profile.PlayerId) {
                        profile.MachineParentId = test.MachineParentId;
                        break;
                    }
                }
            } else {
                foreach (INetworkProfile test in profiles) {
                    if (test.MachineParentId == profile.PlayerId) {
                        UpdateMachineParentId(test, true);
                    }
                }
            }
        }

        private void UpdateNetworkHost(PlayerId playerId) {
            NetworkMessage message = networkMessageFactory.CreateNetworkSessionHostChange(playerId);
            networkTransport.SendServiceMessage(message);
        }

        /// <summary>
        /// Builds local state from a full session message. It stops early if the settings reported
        /// a version mismatch. Players and MachineIds are read by the same index, so MachineIds
        /// must be at least as long as Players. The first local profile seen becomes LocalProfile.
        /// A local host then numbers its local profiles 0, 1, ... in profile order, starts at round
        /// 1 and aims for the lobby.
        /// </summary>
        private void UpdateFromNetwork(NetworkSessionNetworkMessage message) {
            UpdateLocalSettingsFromNetwork(message.Settings, false);
            if (SessionState == SessionState.ErrorWrongVersion) {
                return;
            }
            // Add all the players
            int numPlayers = message.Players.Length;
            for (int i = 0; i < numPlayers; i++) {
                PlayerId playerId = message.Players[i];
                ulong machineId = message.MachineIds[i];
                INetworkProfile profile = AddProfile(playerId, machineId, false);
                if (profile != null && profile.IsLocal) {
                    if (LocalProfile == null) {
                        LocalProfile = profile;
                    }
                    profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
                }
            }
            int remoteMaxNetworkPlayers = message.MaxNetworkPlayers;
            // Unlike the data-update path, the cap is applied here without comparing to the
            // current value.
            MaxNetworkPlayers = Math.Min(remoteMaxNetworkPlayers, MaxPlayers);
            PlayerId hostId = message.Host;
            HostProfile = GetProfile(hostId) as INetworkProfile;
            networkSimulationTargeter.IsLocalPlayerHost = IsLocalPlayerHost;
            if (IsLocalPlayerHost) {
                roundId = 1;
                int slot = 0;
                foreach (INetworkProfile profile in profiles) {
                    if (profile.IsLocal) {
                        profile.Slot = slot++;
                        profile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
                        profile.FirstPlayedRoundId = roundId;
                        localPlayerSeen = true;
                    }
                }
                desiredGameSessionState = SessionState.InLobby;

                Settings.DisableLockedModifiers(HostProfile.UnlockableSettings.UnlockedModifiers);
                Settings.MatchModeSettings.MatchLimitSetting.EnsureLegalOnlineSettings();
            }

            // To err on safe side, make sure we're not using an avatar which isn't unlocked
            if (!LocalProfile.UnlockableSettings.IsAvatarUnlocked((AvatarType) LocalProfile.CharacterIndex)) {
                LocalProfile.CharacterIndex = LocalProfile.UnlockableSettings.GetRandomUnlockedAvatar();
            }

            // We can only set these state actions so long as this makes sense.  If we're already in game
            // then we were actually a member of the multiplayer session previously and this information is
            // irrelevant.
            if (SessionState == SessionState.None) {
                ++localStateTick;
                localStateOnlyTick = localStateTick;
                localSettingsTick = localStateTick;
                localRoundTick = localStateTick;
                LocalProfile.IntroductionTick = localStateTick;
                newInputSinceLastNetworkMessage = true;
            }
            // Players are rebuilt last, after slots, host and ticks are in place.
            UpdatePlayersFromProfiles(IsLocalPlayerHost);
        }

        /// <summary>
        /// Derives one open state from privacy and the bot-slot rule and writes it to each player.
        /// Public gives OpenNoBots or Open. FriendsOnly gives Friends when bot slots count as
        /// closed, otherwise Closed. Any other privacy gives Local when local players are
        /// supported, otherwise Closed.
        /// </summary>
        private void UpdateOpenStates() {
            OpenState openState;
            switch (sessionPrivacy) {
                case SessionPrivacy.Public:
                    openState = treatBotSlotsAsClosed ? OpenState.OpenNoBots : OpenState.Open;
                    break;
                case SessionPrivacy.FriendsOnly:
                    openState = treatBotSlotsAsClosed ? OpenState.Friends : OpenState.Closed;
                    break;
                default:
                    openState = supportsLocalPlayers ? OpenState.Local : OpenState.Closed;
                    break;
            }
            foreach (IPlayer player in players) {
                player.OpenState = openState;
            }
        }

        /// <summary>
        /// Connections are dropped first, then the leave message for the session is sent.
        /// </summary>
        private void CleanUpNativeResources() {
            connectionManager.DisconnectAllConnections();
            LeaveNetworkSesssion();
        }

        /// <summary>
        /// Sends one leave-session message naming the local profiles and any pending local joiners
        /// whose id type is Network. It runs only with a valid session id or a connect in progress.
        /// During a connect with no local player found, connectPlayerInProgress is named instead,
        /// and the message carries SessionId.Empty. SessionId and both connection flags are cleared
        /// before the send.
        /// </summary>
        private void LeaveNetworkSesssion() {
            if (SessionId.IsValid() || connectSessionInProgress) {
                List<PlayerId> localPlayers = new List<PlayerId>();
                foreach (INetworkProfile profile in profiles) {
                    if (profile.IsLocal) {
                        localPlayers.Add(profile.PlayerId);
                    }
                }
                // During jumping in we need to send this too
                foreach (Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> tuple in pendingLocalPlayers) {
                    if (tuple.Two.PlayerId.PlayerType == PlayerType.Network) {
                        localPlayers.Add(tuple.Two.PlayerId);
                    }
                }

                if (connectSessionInProgress && localPlayers.Count == 0) {
                    localPlayers.Add(connectPlayerInProgress);
                }

                SessionId sessionId = connectSessionInProgress ? SessionId.Empty : SessionId;
                SessionId = SessionId.Empty;
                connectSessionInProgress = false;
                hasSessionConnectedMessage = false;
                
                NetworkMessage message = networkMessageFactory.CreateNetworkLeaveSession(sessionId, localPlayers.ToArray());
                networkTransport.SendServiceMessage(message);
            }
        }

        /// <summary>
        /// Publishes the local player limits, mode, privacy, bot-slot rule and version to the
        /// service, passing PlayerId.Empty and a false mismatch flag.
        /// </summary>
        private void UpdateNetworkSessionSettingsFromLocal() {
            NetworkMessage message = networkMessageFactory.CreateNetworkSessionDataChange(
                PlayerId.Empty, MaxNetworkPlayers,
                new NetworkSessionSettings(
                    MaxPlayers,
                    Settings.MatchModeSettings.ModeType,
                    sessionPrivacy, treatBotSlotsAsClosed,
                    version, false)
                );
            networkTransport.SendServiceMessage(message);
        }

        /// <summary>
        /// Tears down managed state. Each profile is reset, the targeter is detached, and the
        /// message handler is unsubscribed before players are disposed. Controllers still waiting
        /// to sign in or join have IsJoining cleared, then local player states are cleared and the
        /// microphone stops.
        /// </summary>
        private void CleanUpManagedResources() {
            profiles.ForEach(delegate(INetworkProfile profile) {
                EnsureProfilePropertiesAreCleared(profile);
            });
            playerControllerHintWatcher.Dispose();
            networkSimulationTargeter.SimulationTargeter = null;
            networkTransport.MessageReceived -= OnMessageReceived;
            inputManager.ResetControllers();
            // make sure we dispose after we detach
            foreach (IPlayer player in players) {
                player.Dispose();
            }

            foreach (IController controller in pendingSignInPlayers) {
                controller.IsJoining = false;
            }

            foreach (Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> tuple in pendingLocalPlayers) {
                tuple.One.IsJoining = false;
            }

            localPlayerStates.Clear();
            microphone.StopListening();
        }

        /// <summary>
        /// Handler for networkTransport.MessageReceived; it is unsubscribed in
        /// CleanUpManagedResources.
        /// </summary>
        private void OnMessageReceived(object sender, NetworkMessageEventArgs args) {
            HandleMessage(args.Message);
        }
    }
}
