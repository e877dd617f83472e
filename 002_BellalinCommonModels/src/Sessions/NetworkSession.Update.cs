/*
 * Runs the network side of a multiplayer session: it reacts to player events and, once per frame,
 * exchanges state, input and voice with remote machines. The player callbacks (action ended,
 * checkpoint, spawning) update the matching local SessionPlayerState. While that player is
 * mid-action (inActionPlayer), TugOfWar checkpoints and spawn starts are deferred until
 * OnActionEnded replays them. Update advances the tick counters and turns local input and settings
 * changes into dirty flags. On a network or voice tick it sends each remote machine one message: a
 * state window when state messages are pending, else an input window, else a bare state window or
 * a voice packet. The host also broadcasts ranks, slot layout, settings and round state, while
 * clients hold new local players as pending until the host confirms them.
 */
using System;
using System.Collections.Generic;

using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Matches.Targeters;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Sessions
{
    public partial class NetworkSession : ISession, System.IDisposable
    {
        // Public facing API
        /// <summary>
        /// Notify us that an action has finished. May need to send it to the server. oldPosition
        /// and newPosition are the two positions surrounding position, but may not be adjacent to
        /// position.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="oldPosition"></param>
        /// <param name="newPosition"></param>
        public void OnActionEnded(IPlayer player, int oldPosition, int newPosition, ActionType actionsHandled)
        {
            // Cleared first so that checkpoints or spawns reported after this point apply at once;
            // OnPlayerCheckpoint and OnPlayerSpawning defer only while inActionPlayer is the same
            // player.
            inActionPlayer = null;

            // With ActionType.None nothing is recorded for any local state, but a pending round
            // change below still runs.
            if (actionsHandled != ActionType.None)
            {
                // Looks up the local state for the acting player; network players have no local
                // state, so for them the loop finds nothing.
                for (int i = 0; i < localPlayerStates.Count; ++i)
                {
                    // States with no profile are skipped and the loop stops at the first PlayerId
                    // match, so only one state per player is updated.
                    if (localPlayerStates[i].Profile != null && localPlayerStates[i].Profile.PlayerId == player.Profile.PlayerId)
                    {
                        // Before the round is set up the action is dropped, and any
                        // IsDelayedCheckpoint or IsDelayedSpawning flags stay set for a later
                        // call.
                        if (!roundActuallySetup)
                        {
                            break;
                        }
                        // The action is recorded before any deferred checkpoint or spawn below is
                        // applied, so those follow the action in this state.
                        localPlayerStates[i].OnLocalPlayerActionTaken(oldPosition, newPosition, actionsHandled);

                        // Replays a checkpoint that OnPlayerCheckpoint deferred because it arrived
                        // during this action in TugOfWar mode; the flag is cleared first so it
                        // applies once.
                        if (localPlayerStates[i].IsDelayedCheckpoint)
                        {
                            localPlayerStates[i].IsDelayedCheckpoint = false;
                            localPlayerStates[i].SetCheckpoint();
                        }

                        // Replays a deferred spawn; OnPlayerSpawning defers only spawn starts, so
                        // IsSpawning is always set to true here.
                        if (localPlayerStates[i].IsDelayedSpawning)
                        {
                            localPlayerStates[i].IsDelayedSpawning = false;
                            localPlayerStates[i].IsSpawning = true;
                            // Integer division puts the player in the middle column: 7 columns
                            // give position 3, and 6 columns also give 3.
                            localPlayerStates[i].SetPosition(Settings.MatchModeSettings.NumberOfColumns / 2);
                        }
                        break;
                    }
                }
            }

            // A round change stored in delayedRoundChangeGameTimeEnded waits for the end of an
            // action; the field is cleared before the call so the change runs once even if the
            // broadcast leads back here.
            if (delayedRoundChangeGameTimeEnded.HasValue)
            {
                bool gameTimeEnded = delayedRoundChangeGameTimeEnded.Value;
                delayedRoundChangeGameTimeEnded = null;
                UpdateRoundAndBroadcast(gameTimeEnded);
            }
        }

        /// <summary>
        /// The player has reached a checkpoint. We may need to tell the network about this.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="isPatternVirtual"></param>
        /// <param name="firstPatternSlot"></param>
        /// <param name="secondPatternSlot"></param>
        public void OnPlayerCheckpoint(IPlayer player, bool isPatternVirtual,
                byte firstPatternSlot, byte secondPatternSlot)
        {
            // Only local states record checkpoint info; checkpoints of network players are ignored
            // here.
            if (player.PlayerType != PlayerType.Network)
            {
                for (int i = 0; i < localPlayerStates.Count; ++i)
                {
                    if (localPlayerStates[i].Profile != null && localPlayerStates[i].Profile.PlayerId == player.Profile.PlayerId)
                    {
                        // Outside TugOfWar the first argument to SetCheckpointInfo is true; in
                        // TugOfWar it is false and the checkpoint may be deferred below.
                        bool isTugOfWar = Settings.MatchModeSettings.NewRowAdditionStyle == Models.Settings.NewRowAdditionStyle.TugOfWar;
                        // The player's next incrementing seed is taken and stored with the
                        // checkpoint info, so each checkpoint advances that seed counter.
                        localPlayerStates[i].SetCheckpointInfo(!isTugOfWar, isPatternVirtual,
                                firstPatternSlot, secondPatternSlot, player.RandomHelperFactory.GetIncrementingSeed(false));
                        // If this player is mid-action, TugOfWar only sets IsDelayedCheckpoint for
                        // OnActionEnded to consume; other modes apply the checkpoint at once.
                        if (inActionPlayer != null && inActionPlayer.Profile.PlayerId == localPlayerStates[i].Profile.PlayerId)
                        {
                            if (isTugOfWar)
                            {
                                localPlayerStates[i].IsDelayedCheckpoint = true;
                            }
                            else
                            {
                                localPlayerStates[i].IsDelayedCheckpoint = false;
                                localPlayerStates[i].SetCheckpoint();
                            }
                        }
                        else
                        {
                            // Not mid-action: the checkpoint applies now, and any old delayed flag
                            // is dropped so OnActionEnded does not apply it a second time.
                            localPlayerStates[i].IsDelayedCheckpoint = false;
                            localPlayerStates[i].SetCheckpoint();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The player started/stopped spawning. Tell the machine simulation
        /// </summary>
        /// <param name="player"></param>
        /// <param name="spawningStarted"></param>
        public void OnPlayerSpawning(IPlayer player, bool spawningStarted)
        {
            // Network players pause their input while spawning; the controller is cast with as and
            // used directly, so a network player's LocalController must implement
            // INetworkController.
            if (player.PlayerType == PlayerType.Network)
            {
                INetworkController controller = player.LocalController as INetworkController;
                controller.PauseInput = spawningStarted;
            }
            else
            {
                // Local players update the matching SessionPlayerState instead; the first state
                // with the same PlayerId is used.
                for (int i = 0; i < localPlayerStates.Count; ++i)
                {
                    if (localPlayerStates[i].Profile != null && localPlayerStates[i].Profile.PlayerId == player.Profile.PlayerId)
                    {
                        if (inActionPlayer != null && inActionPlayer.Profile.PlayerId == localPlayerStates[i].Profile.PlayerId)
                        {
                            // Only a spawn start is deferred while the player is mid-action; a
                            // spawn stop during an action falls through and applies at once.
                            if (spawningStarted)
                            {
                                localPlayerStates[i].IsDelayedSpawning = true;
                                break;
                            }
                        }
                        // Clearing IsDelayedSpawning stops OnActionEnded from replaying an older
                        // deferred start after this newer change.
                        localPlayerStates[i].IsDelayedSpawning = false;
                        localPlayerStates[i].IsSpawning = spawningStarted;
                        // The position is reset to the middle column on both spawn start and spawn
                        // stop.
                        localPlayerStates[i].SetPosition(Settings.MatchModeSettings.NumberOfColumns / 2);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A player went out of sync. Report to all other players.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="tick"></param>
        /// <param name="isLengthProblem"></param>
        /// <param name="position"></param>
        /// <param name="localValue"></param>
        /// <param name="networkValue"></param>
        public void PlayerOutOfSync(IPlayer player, uint tick, bool isLengthProblem,
                byte position, byte localValue, byte networkValue)
        {
            // The message carries the reporting local player, the out-of-sync player, the tick,
            // the current roundId and the mismatching position with its local and network byte
            // values.
            PlayerId outOfSyncPlayerId = player.Profile.PlayerId;
            NetworkMessage outOfSyncMessage = networkMessageFactory.CreatePlayerOutOfSync(
                LocalProfile.PlayerId, outOfSyncPlayerId, tick, roundId,
                isLengthProblem, position, localValue, networkValue);
            // Sent reliably to the out-of-sync player's profile, whose history is then flagged out
            // of sync; that profile must be an INetworkProfile because the cast result is
            // dereferenced.
            SendMessageReliable(outOfSyncMessage, player.Profile as INetworkProfile);
            INetworkProfile networkProfile = player.Profile as INetworkProfile;
            networkProfile.PlayerHistory.IsOutOfSync = true;
            if (outOfSyncPlayerId.HasParent)
            {
                networkProfile = GetProfile(outOfSyncPlayerId.ParentPlayer) as INetworkProfile;
            }
        }

        public void ReturnToLobby()
        {
            // A host outside the lobby stops the game for everyone; otherwise, only a session in
            // post-game moves itself to the lobby, and any other state changes nothing here.
            if (IsLocalPlayerHost && !InLobby)
            {
                BroadcastGameStop();
            }
            else if (SessionState == SessionState.InPostGame)
            {
                UpdateToLobby();
            }
            
            // The post-game stats flag is cleared in every case, even when neither branch ran.
            ShowStatsPostGame = false;
        }

        public void RemoveNetworkPlayer(IPlayer player)
        {
            // Only the host broadcasts removals; on other machines this call does nothing.
            if (IsLocalPlayerHost)
            {
                PlayerId playerId = player.Profile.PlayerId;
                // A child id is replaced by its parent, so the removal always names the parent
                // player.
                if (playerId.HasParent)
                {
                    playerId = playerId.ParentPlayer;
                }
                NetworkMessage removeProfileMessage =
                        networkMessageFactory.CreateRemoveProfile(LocalProfile.PlayerId, playerId);
                BroadcastMessage(removeProfileMessage);
            }
        }

        public void StartGame()
        {
            // Ignored unless this machine hosts and the session is in the lobby.
            if (IsLocalPlayerHost && InLobby)
            {
                BroadcastGameStart();
            }
        }

        /// <summary>
        /// The tick. Perform all communication required.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // Until a valid session id exists, only the connection timer runs; once it passes
            // MaxTimeForSessionConnectedMessage the session is cancelled with SessionState.Error,
            // and the rest of Update is skipped.
            if (!SessionId.IsValid())
            {
                connectingTime += elapsedTime;
                if (connectingTime > MaxTimeForSessionConnectedMessage)
                {
                    CancelNetworkSessionWithError(SessionState.Error);
                }

                return;
            }
            
            // Read once so the whole tick uses one connection status.
            bool isSessionConnected = IsSessionConnected;
            uint encodedVoiceLength = 0;
            // localTick advances every frame once the session id is valid, whether or not the
            // session is connected.
            localTick += 1u;
            // Both the round's elapsed time and the session clock advance; the voice, network and
            // game-state intervals below are all measured against this.elapsedTime.
            Settings.RoundSettings.ElapsedTime += elapsedTime;
            this.elapsedTime += elapsedTime;

            // Voice runs on its own interval: with VoiceTickTime at 0.1 and 0.12 seconds since the
            // last voice send, sendVoice is true and the voice clock restarts from now.
            float timeSinceLastVoiceTick = this.elapsedTime - lastVoiceTime;
            bool sendVoice = timeSinceLastVoiceTick >= VoiceTickTime;
            if (sendVoice)
            {
                lastVoiceTime = this.elapsedTime;
            }

            bool closingSlot = false;

            // Local input, profile and slot settings are gathered only while connected.
            if (isSessionConnected)
            {
                int i = 0;
                foreach (SessionPlayerState stateVal in localPlayerStates)
                {
                    // A change reported by UpdateTick marks this tick as dirty and forces a send
                    // this frame.
                    if (stateVal.UpdateTick(localTick))
                    {
                        dirtyTick = localTick;
                        newInputSinceLastNetworkMessage = true;
                    }

                    UpdateLocalProfile(stateVal, false);
                    // closedSlots is indexed by the local state's position, so it needs at least
                    // as many entries as localPlayerStates; any state that reports a closing slot
                    // sets closingSlot.
                    closingSlot |= stateVal.UpdateSettings(ref closedSlots[i]);
                    ++i;
                }

                if(closingSlot)
                {
                    // A closing slot changes the session's player limit, which is pushed from the
                    // local data.
                    UpdateNetworkMaxPlayersFromLocal(true, true);
                }
                
                // Runs every connected tick and may send a rank change service message.
                UpdateRanks();

                // A dirty message queue on any profile forces a send; the flag is reset here so it
                // triggers once.
                foreach (INetworkProfile networkProfile in profiles)
                {
                    if (networkProfile.MessageQueue.IsDirty)
                    {
                        newInputSinceLastNetworkMessage = true;
                        networkProfile.MessageQueue.IsDirty = false;
                    }
                    
                    // == and != have equal precedence and bind left to right, so this compares
                    // muted-ness: switching between muted and unmuted triggers the update, while a
                    // change between two unmuted states does not.
                    if (networkProfile.VoiceState == VoiceState.Muted != (networkProfile.NetworkVoiceState == VoiceState.Muted))
                    {
                        networkProfile.NetworkVoiceState = networkProfile.VoiceState;

                        // Only network players get a chat mute service message; for other profiles
                        // only the local NetworkVoiceState is updated.
                        if (networkProfile.PlayerId.PlayerType == PlayerType.Network)
                        {
                            NetworkMessage message =
                                networkMessageFactory.CreateChatMutePlayer(networkProfile.PlayerId,
                                        networkProfile.VoiceState == VoiceState.Muted);
                            networkTransport.SendServiceMessage(message);
                        }
                    }
                }
            }

            // The host starts the game as soon as every player is ready; that tick no settings
            // changes are processed.
            if (SessionState == SessionState.InLobby && IsLocalPlayerHost && AllPlayersReady)
            {
                BroadcastGameStart();
            }
            else if ((settingsWatcher.NeedToSendSettingsChanges() || closingSlot))
            {
                // Only the host advances the state ticks here; on clients settings changes and
                // closing slots do not trigger sends from this branch.
                if (IsLocalPlayerHost)
                {
                    // One increment stamps both the state-only and the settings tick, so every
                    // peer whose StateAckTick is older gets the settings change in the state
                    // messages built below.
                    localStateTick++;
                    localStateOnlyTick = localStateTick;
                    localSettingsTick = localStateTick;
                    newInputSinceLastNetworkMessage = true;
                    if (closingSlot)
                    {
                        // Closing a slot changes which controllers map to which slots, so the
                        // hints are refreshed.
                        playerControllerHintWatcher.UpdateControllerHints();
                    }
                    
                    if (settingsWatcher.ModeTypeChanged)
                    {
                        // A mode change swaps in the simulation targeter for the new settings
                        // before the session settings are pushed.
                        networkSimulationTargeter.SimulationTargeter = SimulationTargeterFactory.GetSimulationTargeter(Settings);
                        UpdateNetworkSessionSettingsFromLocal();
                    }
                }
            }

            // New input always sends; otherwise an elapsed network interval sends only when it
            // falls on a voice tick. Example: the network interval has passed but voice is not
            // due, so nothing is sent this frame.
            float timeSinceLastNetworkTick = this.elapsedTime - lastNetworkTime;
            bool sendToPlayer = timeSinceLastNetworkTick >= NetworkTickTime;
            if (newInputSinceLastNetworkMessage)
            {
                sendToPlayer = true;
            }
            else if (sendToPlayer && !sendVoice)
            {
                sendToPlayer = false;
            }

            // gameStatePlayer of -1 with a null payload means no game state goes out this frame.
            int gameStatePlayer = -1;
            byte[] gameStateToSend = null;
            PlayerId gameStateOriginator = PlayerId.Empty;
            if (sendToPlayer)
            {
                newInputSinceLastNetworkMessage = false;
                lastNetworkTime = this.elapsedTime;

                // Game state flows only once the round has actually started in a game.
                if (SessionState == SessionState.InGame && roundActuallyStarted)
                {
                    // Get out the current Game State to be sent.  This should correspond with the
                    // system state which is sent at the same tick.
                    float timeSinceLastGameStateTick = this.elapsedTime - lastGameStateTime;
                    // Game states go out round-robin by local state index, one index per
                    // GameStateTime interval: with 2 local states the index runs 0, 1, 0. The
                    // first state whose UpdateGameState accepts the index supplies the payload and
                    // originator.
                    if (timeSinceLastGameStateTick >= GameStateTime)
                    {
                        lastGameStateTime = this.elapsedTime;
                        gameStatePlayer = lastGameStatePlayer;
                        lastGameStatePlayer = (lastGameStatePlayer + 1) % localPlayerStates.Count;
                        foreach (SessionPlayerState localPlayerState in localPlayerStates)
                        {
                            if (localPlayerState.UpdateGameState(gameStatePlayer))
                            {
                                gameStateToSend = localPlayerState.GameStateToSend;
                                gameStateOriginator = localPlayerState.Profile.PlayerId;
                                break;
                            }
                        }
                    }
                }
            }

            // Per-peer messages are built when either a network send or a voice send is due.
            if (sendToPlayer || sendVoice)
            {
                if (sendVoice)
                {
                    if (isSessionConnected)
                    {
                        // Voice is captured only when connected; encodedVoiceLength stays 0
                        // otherwise, and the same buffer goes to every peer.
                        encodedVoiceLength = microphone.GetLocalVoiceData(compressedVoiceData);
                    }
                }

                // Each remote machine gets at most one message: local profiles, non-network
                // players and child profiles, whose id differs from their machine parent, are
                // skipped.
                foreach (INetworkProfile currentProfile in profiles)
                {
                    if (currentProfile.IsLocal)
                    {
                        continue;
                    }

                    if (currentProfile.PlayerId.PlayerType != PlayerType.Network)
                    {
                        continue;
                    }

                    if (currentProfile.PlayerId != currentProfile.MachineParentId)
                    {
                        continue;
                    }

                    // Share lists across all profiles; it will get cleared anyway before each use.
                    reusableHistoryAcks.Clear();
                    List<HistoryAck> ackList = reusableHistoryAcks;
                    reusableHistoryWindows.Clear();
                    List<HistoryWindow> historyWindowList = reusableHistoryWindows;
                    // Stays null unless stats are added to the input window below.
                    int[] customIntPayload = null;
                    reusableStateMessages.Clear();
                    List<NetworkMessage> stateMessageList = reusableStateMessages;
                    reusableRowRequests.Clear();
                    List<RowRequest> rowRequestList = reusableRowRequests;
                    bool resendStateAck = false;
                    // A peer with queued messages needs at least a blank state window to carry
                    // them.
                    bool sendBlankStateWindow = !currentProfile.MessageQueue.IsEmpty;
                    // The state ack is sent again when requested, or when the peer's ack of our
                    // state ack lags its state history tick; both branches clear the request flag.
                    if (currentProfile.HistoryAckManager.IsStateAckAckNeeded)
                    {
                        currentProfile.HistoryAckManager.IsStateAckAckNeeded = false;
                        resendStateAck = true;
                    }
                    else if (currentProfile.HistoryAckManager.StateAckAck < currentProfile.HistoryAckManager.StateHistoryTick)
                    {
                        currentProfile.HistoryAckManager.IsStateAckAckNeeded = false;
                        resendStateAck = true;
                    }

                    // State messages are built only for a peer that has not yet acked our latest
                    // state-only tick.
                    if (currentProfile.HistoryAckManager.StateAckTick < localStateOnlyTick)
                    {
                        // Send introduction message for profiles when any profile has joined since the last update.
                        // Could possibly make this smarter by determine what exactly has changed to avoid sending unnecessary
                        // messages, but this is safe and probably reasonable.
                        foreach (INetworkProfile localProfile in profiles)
                        {
                            // Each local profile introduced after the peer's last state ack gets
                            // an introduction message.
                            if (localProfile.IsLocal)
                            {
                                if(currentProfile.HistoryAckManager.StateAckTick < localProfile.IntroductionTick)
                                {
                                    stateMessageList.Add(CreateIntroductionForProfile(localProfile));
                                }
                            }
                        }

                        // Child profiles of local player states follow the same rule; states
                        // without a profile are skipped.
                        foreach (SessionPlayerState playerState in localPlayerStates)
                        {
                            if (playerState.Profile != null)
                            {
                                if (playerState.Profile.PlayerId.HasParent)
                                {
                                    if (currentProfile.HistoryAckManager.StateAckTick < playerState.Profile.IntroductionTick)
                                    {
                                        stateMessageList.Add(CreateIntroductionForProfile(playerState.Profile));
                                    }
                                }
                            }
                        }
                        
                        // Pending local players not yet in profiles are introduced as well, on the
                        // same IntroductionTick rule.
                        foreach (Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> pendingPlayerSet in pendingLocalPlayers)
                        {
                            INetworkProfile localProfile = pendingPlayerSet.Three;

                            // The profiles.Contains check stops a confirmed player from being
                            // introduced twice in one window.
                            if (currentProfile.HistoryAckManager.StateAckTick < localProfile.IntroductionTick &&
                                !profiles.Contains(localProfile))
                            {
                                stateMessageList.Add(CreateIntroductionForProfile(localProfile));
                            }
                        }

                        // Only the host sends slot layout, settings and round state.
                        if (IsLocalPlayerHost)
                        {
                            // The slot layout goes only to peers that hold a slot and have not
                            // acked the latest layout. Empty slots send PlayerId.Empty and round 0.
                            if (currentProfile.HistoryAckManager.StateAckTick < localSlotTick &&
                                ((currentProfile.MultiplayerProfileState & MultiplayerProfileState.Slot) ==
                                        MultiplayerProfileState.Slot))
                            {
                                // All three arrays are sized to players.Count and filled by slot
                                // index, so each index describes the same slot in every array.
                                PlayerId[] profileIds = new PlayerId[players.Count];
                                int[]  characters = new int[players.Count];
                                int[] firstPlayedRoundIds = new int[players.Count];
                                for (int i = 0; i < profileIds.Length; ++i)
                                {
                                    characters[i] = players[i].CharacterIndex;
                                    if (players[i].Profile != null)
                                    {
                                        profileIds[i] = players[i].Profile.PlayerId;
                                        firstPlayedRoundIds[i] = players[i].Profile.FirstPlayedRoundId;
                                    }
                                    else
                                    {
                                        profileIds[i] = PlayerId.Empty;
                                        firstPlayedRoundIds[i] = 0;
                                    }
                                }
                                // One slot change message carries the whole layout, not just the
                                // slots that changed.
                                stateMessageList.Add(networkMessageFactory.CreateSlotChange(LocalProfile.PlayerId, profileIds, characters, firstPlayedRoundIds));
                            }
                            if (currentProfile.HistoryAckManager.StateAckTick < localSettingsTick)
                            {
                                // Closed slots are rebuilt from the players' types; this local
                                // array hides the closedSlots field.
                                bool[] closedSlots = new bool[players.Count];
                                for (int i = 0; i < closedSlots.Length; ++i)
                                {
                                    closedSlots[i] = players[i].PlayerType == PlayerType.Closed;
                                }
                                
                                // Sends the closed slots, mode type and match limit together.
                                stateMessageList.Add(networkMessageFactory.CreateSettingsChange(LocalProfile.PlayerId, closedSlots,
                                                                        Settings.MatchModeSettings.ModeType,
                                                                        Settings.MatchModeSettings.MatchLimitSetting));
                            }
                            if (currentProfile.HistoryAckManager.StateAckTick < localRoundTick)
                            {
                                // In the lobby, a peer whose FirstPlayedRoundId is set and differs
                                // from CurrentRound is told to reset: first played round 3 with
                                // CurrentRound 4 gives true, while 0 never forces it.
                                if (InLobby)
                                {
                                    bool forceLobbyReset = currentProfile.FirstPlayedRoundId != 0 && currentProfile.FirstPlayedRoundId != CurrentRound;
                                    stateMessageList.Add(CreateLobbyStateMessage(forceLobbyReset));
                                }
                                else
                                {
                                    // Outside the lobby the peer gets the game state message
                                    // instead.
                                    stateMessageList.Add(CreateGameStateMessage());
                                }
                            }
                        }
                    }
                    
                    // Input history is sent only when no state messages are pending, the peer holds
                    // a slot, and a game is running. State is settled before input.
                    if (stateMessageList.Count == 0 &&
                            ((currentProfile.MultiplayerProfileState & MultiplayerProfileState.Slot) ==
                                    MultiplayerProfileState.Slot) &&
                            SessionState == SessionState.InGame)
                    {
                        // Acks go out only while the peer has not acknowledged our latest ack of
                        // its history.
                        if (currentProfile.HistoryAckManager.AckAck < currentProfile.HistoryAckManager.HistoryTick)
                        {
                            foreach (INetworkProfile networkProfile in profiles)
                            {
                                // Selects the peer itself, its child profiles and any profile on
                                // its machine.
                                if (currentProfile.PlayerId != networkProfile.PlayerId &&
                                        !networkProfile.PlayerId.IsChildOf(currentProfile.PlayerId) &&
                                        currentProfile.PlayerId != networkProfile.MachineParentId)
                                {
                                    continue;
                                }

                                HistoryAck historyAck = new HistoryAck(networkProfile.PlayerId);
                                IPlayerHistory playerHistory = networkProfile.PlayerHistory;
                                // Acks the last used history entry: with 5 entries used, position
                                // 4 is acked; with none used, position 0.
                                historyAck.HistoryPosition = playerHistory.HistoryDataUsed > 0 ?
                                        playerHistory.HistoryDataUsed - 1 : 0;
                                historyAck.HistoryEntry = playerHistory.HistoryData[historyAck.HistoryPosition];
                                ackList.Add(historyAck);
                            }
                        }
                        
                        // Only the host sends row requests, one for each of the peer's players
                        // with a nonzero RowsToAdd.
                        if (IsLocalPlayerHost)
                        {
                            foreach (INetworkProfile networkProfile in profiles)
                            {
                                if (currentProfile.PlayerId != networkProfile.PlayerId &&
                                        !networkProfile.PlayerId.IsChildOf(currentProfile.PlayerId) &&
                                        currentProfile.PlayerId != networkProfile.MachineParentId)
                                {
                                    continue;
                                }

                                if (networkProfile.HistoryAckManager.RowsToAdd != 0)
                                {
                                    RowRequest rowRequest = new RowRequest(networkProfile.PlayerId);
                                    rowRequest.RowsToAdd = networkProfile.HistoryAckManager.RowsToAdd;
                                    rowRequestList.Add(rowRequest);
                                }
                            }
                        }

                        // Set by ref when any local state's history window needs stats attached.
                        bool needsStats = false;

                        foreach (SessionPlayerState playerState in localPlayerStates)
                        {
                            // Each local state builds a window for this peer; a window whose
                            // HistoryData is null has nothing to send and is left out.
                            HistoryWindow historyData = playerState.GetHistoryWindowForProfile(currentProfile, ref needsStats);
                            if (historyData.HistoryData != null)
                            {
                                historyWindowList.Add(historyData);
                            }
                        }

                        // Stats are attached only when a window asks for them and the peer still
                        // needs them.
                        if (needsStats && currentProfile.HistoryAckManager.NeedsStats)
                        {
                            // Each entry is the synchronized stats followed by the player's
                            // incrementing seed: with 3 stats and 2 windows the payload holds 8
                            // ints.
                            customIntPayload = new int[(SynchronizedStats.Length + 1) * historyWindowList.Count];
                            int statIndex = 0;
                            for (int i = 0; i < localPlayerStates.Count; ++i)
                            {
                                INetworkProfile playerProfile = localPlayerStates[i].Profile;
                                if (playerProfile != null)
                                {
                                    IStatTracker currentPlayerStatTracker = playerProfile.Stats;
                                    StatType[] playerStats = SynchronizedStats;
                                    for (int j = 0; j < playerStats.Length; ++j)
                                    {
                                        customIntPayload[statIndex++] = currentPlayerStatTracker.Get(playerStats[j]);
                                    }
                                    // players is indexed with the local state index i, so for
                                    // these entries players and localPlayerStates must share
                                    // order.
                                    IPlayer player = players[i];
                                    customIntPayload[statIndex++] = player.RandomHelperFactory.GetIncrementingSeed(false);
                                }
                            }
                        }
                    }

                    // Raises LocalStateHistoryTick to localStateOnlyTick and never lowers it.
                    if (currentProfile.LocalStateHistoryTick < localStateOnlyTick)
                    {
                        currentProfile.LocalStateHistoryTick = localStateOnlyTick;
                    }

                    // One message kind is sent per peer per frame, in priority order: a state
                    // window with state messages, an input window, a blank state window, then bare
                    // voice. All but the last also carry the peer's message queue.
                    if (stateMessageList.Count != 0)
                    {
                        NetworkMessage stateWindow = networkMessageFactory.CreateStateWindow(LocalProfile.PlayerId,
                                currentProfile.HistoryAckManager.StateAckTick, currentProfile.HistoryAckManager.StateHistoryTick, currentProfile.LocalStateHistoryTick,
                                roundId, stateMessageList, currentProfile.MessageQueue, encodedVoiceLength, compressedVoiceData);
                        networkTransport.SendDirectMessage(stateWindow, currentProfile.PlayerId);
                    }
                    else if (ackList.Count > 0 || historyWindowList.Count > 0 ||
                            rowRequestList.Count > 0 || currentProfile.HistoryAckManager.IsAckAckNeeded ||
                            gameStateToSend != null)
                    {
                        // Sending an input window answers a pending ack-ack request.
                        currentProfile.HistoryAckManager.IsAckAckNeeded = false;

                        NetworkMessage inputWindow =
                                networkMessageFactory.CreateInputWindow(LocalProfile.PlayerId, LocalProfile.PlayerId,
                                        roundId, currentProfile.HistoryAckManager.AckTick, currentProfile.HistoryAckManager.HistoryTick,
                                        dirtyTick, ackList.ToArray(), historyWindowList.ToArray(),
                                        rowRequestList.ToArray(), currentProfile.MessageQueue, encodedVoiceLength,
                                        compressedVoiceData, gameStateOriginator, gameStateToSend,
                                        customIntPayload, currentProfile.HistoryAckManager.StateAckTick, currentProfile.HistoryAckManager.StateHistoryTick,
                                        currentProfile.LocalStateHistoryTick);
                        // A null input window skips the send to this peer.
                        if (inputWindow != null)
                        {
                            networkTransport.SendDirectMessage(inputWindow, currentProfile.PlayerId);
                        }
                    }
                    else if (resendStateAck || sendBlankStateWindow)
                    {
                        // A state window with no state messages still carries the state ack ticks,
                        // the message queue and the voice data.
                        NetworkMessage stateWindow = networkMessageFactory.CreateStateWindow(LocalProfile.PlayerId,
                                currentProfile.HistoryAckManager.StateAckTick, currentProfile.HistoryAckManager.StateHistoryTick, currentProfile.LocalStateHistoryTick,
                                roundId, null, currentProfile.MessageQueue, encodedVoiceLength, compressedVoiceData);
                        networkTransport.SendDirectMessage(stateWindow, currentProfile.PlayerId);
                    }
                    else if (encodedVoiceLength > 0)
                    {
                        // Voice goes alone only when nothing else is due for this peer; a null
                        // message is not sent.
                        NetworkMessage voiceData = networkMessageFactory.CreateVoiceData(LocalProfile.PlayerId,
                                        encodedVoiceLength, compressedVoiceData);
                        if (voiceData != null)
                        {
                            networkTransport.SendDirectMessage(voiceData, currentProfile.PlayerId);
                        }
                    }
                }
            }
            
            // While not connected, connectingTime keeps growing and the session is cancelled with
            // SessionState.Error once it passes MaxTimeForInitialStateFromAllClients.
            if(isSessionConnected)
            {
                ClearStaleUnsolicitedMessages();
            }
            else
            {
                connectingTime += elapsedTime;
                if (connectingTime > MaxTimeForInitialStateFromAllClients)
                {
                    CancelNetworkSessionWithError(SessionState.Error);
                }
            }

            // With loopback enabled, the voice captured this tick is played back as the local
            // profile's voice.
            if (isSessionConnected && encodedVoiceLength > 0 && Settings.AudioSettings.LoopbackEnabled)
            {
                PlayVoiceData(LocalProfile, encodedVoiceLength, compressedVoiceData);
            }
            // Runs on every tick that has a valid session id, connected or not.
            UpdateVoiceState();
        }

        private static int SecondaryIdComparison(INetworkProfile x, INetworkProfile y)
        {
            // Orders profiles by ascending SecondaryId: a negative result puts x first, e.g. 2 - 5
            // = -3.
            return x.PlayerId.SecondaryId - y.PlayerId.SecondaryId;
        }

        private void UpdateRanks()
        {
            // Only remote profiles with a network profile are checked; ranksChanged is a field, so
            // a change seen while not host stays set across ticks.
            foreach (INetworkProfile profile in profiles)
            {
                if (!profile.IsLocal && profile.HasNetworkProfile)
                {
                    int playerRank = profile.Challenges.Progress.Level;
                    if (profile.LastRank != playerRank)
                    {
                        profile.LastRank = playerRank;
                        ranksChanged = true;
                    }
                }
            }

            // Only the host reports ranks, and it clears the flag when it does.
            if (ranksChanged && IsLocalPlayerHost)
            {
                ranksChanged = false;

                // Arrays are sized by NumberOfRankedPlayers and packed from index 0 with players
                // that have a network profile and a level above zero.
                int numberOfRankedPlayers = NumberOfRankedPlayers;
                PlayerId[] profileIds = new PlayerId[numberOfRankedPlayers];
                int[] ranks = new int[numberOfRankedPlayers];
                int currentIndex = 0;

                for (int i = 0; i < players.Count; ++i)
                {
                    if (players[i].Profile != null && players[i].Profile.HasNetworkProfile)
                    {
                        int ranking = players[i].Profile.Challenges.Progress.Level;
                        if (ranking > 0)
                        {
                            profileIds[currentIndex] = players[i].Profile.PlayerId;
                            ranks[currentIndex] = players[i].Profile.Challenges.Progress.Level;
                            ++currentIndex;
                        }
                    }
                }

                NetworkMessage rankMessage = networkMessageFactory.CreateNetworkSessionRankChange(
                                                                    profileIds, ranks);
                // The rank change goes to the service, not to peers.
                networkTransport.SendServiceMessage(rankMessage);
            }
        }

        /// <summary>
        /// A new local player has joined this session.
        /// </summary>
        /// <param name="controller">
        /// The associated controller reference, for assigning proper player slots. Often null.
        /// </param>
        /// <param name="newProfile">
        /// New profile to join the session.
        /// </param>
        private bool AddLocalPlayerProfile(IController controller, IPlayerProfile newProfile)
        {
            // The host assigns a slot at once and returns true; a client queues the profile and
            // returns false.
            if (IsLocalPlayerHost)
            {
                // If this is the host, handle it directly
                int freeSlot = FindEmptySlot(true);
                // No free slot: the profile is not added and nothing changes.
                if (freeSlot == -1)
                {
                    return false;
                }

                // Allow players to keep the same character they were picking in the lobby.
                newProfile.CharacterIndex = players[freeSlot].CharacterIndex;
                
                // Attach the newly arrived profile
                AssignLocalProfileToPlayer(freeSlot, newProfile, controller, false);
                // The player limit and controller hints are refreshed after the profile is
                // attached.
                UpdateNetworkMaxPlayersFromLocal(true, true);

                playerControllerHintWatcher.UpdateControllerHints();
                
                // We don't say anything about this change to profile, because all other players
                // will see this is a new player who was never in the match and will tell us that
                // they have never heard of this player. The lobby state, which we will dispatch in
                // the next tick, will tell everyone about the newly added profile.
                return true;
            }
            else
            {
                // A controller that is already pending is not queued twice; the check compares
                // controllers, not profiles.
                bool duplicateProfile = false;

                for (int i = 0; i < pendingLocalPlayers.Count; ++i)
                {
                    if (pendingLocalPlayers[i].One.Equals(controller))
                    {
                        duplicateProfile = true;
                        break;
                    }
                }

                if (!duplicateProfile)
                {
                    // Increment the state tick on this machine; we just got a whole new profile
                    // that we have never seen before, so this is sort of a new state that the
                    // client has to resolve.
                    localStateTick++;
                    // Stamping localStateOnlyTick makes Update build state messages for every peer
                    // whose StateAckTick is older.
                    localStateOnlyTick = localStateTick;

                    // It is very important that the network representation of the profile must
                    // exist, even though it will not be retained later if it is not a proper
                    // Network profile. It is a simple way to hold the various aspects of the tracker.
                    INetworkProfile networkRepresentation = null;
                    // A profile that is already an INetworkProfile with HasNetworkProfile is used
                    // as is; otherwise a new NetworkProfile is built with the same PlayerId and
                    // Stats.
                    if (newProfile.HasNetworkProfile &&
                            newProfile is INetworkProfile)
                    {
                        networkRepresentation = newProfile as INetworkProfile;
                    }
                    else
                    {
                        networkRepresentation = new NetworkProfile(newProfile.PlayerId, string.Empty,
                                newProfile.Stats, entitlementManager);
                    }

                    // The introduction tick matches the new state tick, so Update introduces this
                    // profile to each peer whose StateAckTick is older.
                    networkRepresentation.IntroductionTick = localStateTick;

                    // The controller is dereferenced here, so a client needs a non-null controller
                    // to queue a player.
                    controller.IsJoining = true;
                    pendingLocalPlayers.Add(new Utilities.Tuple<IController, IPlayerProfile, INetworkProfile>(
                            controller, newProfile, networkRepresentation));
                    
                    // Forces a send on the next Update so the introduction goes out without
                    // waiting for the network interval.
                    newInputSinceLastNetworkMessage = true;
                }

                // Keep the profile as pending until we receive an authoritative Network Session
                // state with confirmation that it is now a real participant.
                return false;
            }
        }

        private void OnGuestSignInComplete(IController controller, IPlayerProfile newProfile)
        {
            // The controller leaves the pending sign-in set whether or not a profile was produced.
            if (controller != null && pendingSignInPlayers.Contains(controller))
            {
                controller.IsJoining = false;
                pendingSignInPlayers.Remove(controller);
            }

            // Nothing joins unless the session is connected and a profile exists.
            if (IsSessionConnected && newProfile != null)
            {
                INetworkProfile networkProfile = newProfile as INetworkProfile;
                if (networkProfile != null)
                {
                    // We need to clear out any properties that were eagerly set up before a
                    // successful sign in, because we may discard this profile at the end of the
                    // match (and we don't want state to be carried over into the next match).
                    EnsureProfilePropertiesAreCleared(networkProfile);
                }

                // We cannot just back propagate a local player now that we're in a multiplayer session.
                if (newProfile.PlayerId.PlayerType == PlayerType.Local || 
                        Settings.GameServiceSettings.SmuggleGuestNetworkProfiles)
                {
                    // Local players, or any guest when SmuggleGuestNetworkProfiles is set, go
                    // through AddLocalPlayerProfile; its return value is not used here.
                    AddLocalPlayerProfile(controller, newProfile);
                }
                else
                {
                    // Other profiles wait as pending while a join request is sent to the service.
                    controller.IsJoining = true;
                    pendingLocalPlayers.Add(new Utilities.Tuple<IController, IPlayerProfile, INetworkProfile>(
                            controller, newProfile, networkProfile));
                    // The join request names one player id and that player's challenge level.
                    NetworkMessage message = networkMessageFactory.CreateNetworkJoinSession(
                                                        SessionId, 
                                                        new PlayerId[] { newProfile.PlayerId },
                                                        new int[] { newProfile.Challenges.Progress.Level });
                    networkTransport.SendServiceMessage(message);
                }
            }
        }
    }
}
