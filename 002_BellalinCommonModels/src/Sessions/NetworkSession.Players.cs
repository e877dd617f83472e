/*
 * Manages the player slots and per-round state of a networked game session.
 * UpdatePlayersFromProfiles turns the shared list of network profiles into player objects. Before
 * the session is connected it builds one player and one SessionPlayerState per slot and then
 * enters the desired session state. Once connected, it attaches profiles to the existing slot
 * players as they gain slots. UpdateRoundId resets ticks, controllers, message queues and slot
 * state whenever the round changes. Reliable messages are queued for each remote machine under an
 * incrementing localStateTick, and stats travel as a flat array with one block of synchronized
 * stats per slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Sessions
{
    public partial class NetworkSession : ISession, IDisposable
    {
        #region Methods

        #region Controller Management

        /// <summary>
        /// Brings the players list in line with the profiles list. Passing true skips two waits:
        /// the wait for every profile to hold a slot, and the wait for the local player to have
        /// been seen.
        /// </summary>
        private void UpdatePlayersFromProfiles(bool ignoreSlotRequirement)
        {
            // Not connected yet, so the players are built here for the first time, one per slot.
            // Each early return below leaves the session untouched, so a later call can try again
            // once its condition holds.
            if (IsSessionConnected == false)
            {
                // Before setting up the game, make sure that all profiles have the proper multiplayerprofilestate
                // There should be 4 profiles in the list. But at least we need the host, and others if they are not yet
                // disconnected. Profiles are readded when we start
                if (desiredGameSessionState == null)
                {
                    // Without a target session state there is nothing to switch to, so setup
                    // waits.
                    return;
                }

                if (ignoreSlotRequirement == false)
                {
                    // A profile counts as placed only when its MultiplayerProfileState carries the
                    // Slot flag. One profile without it is enough to postpone setup.
                    bool allProfilesInSlot = true;
                    for (int i = 0; i < profiles.Count; i++)
                    {
                        INetworkProfile profile = profiles[i];
                        if ((profile.MultiplayerProfileState & MultiplayerProfileState.Slot) !=
                            MultiplayerProfileState.Slot)
                        {
                            allProfilesInSlot = false;
                            break;
                        }
                    }

                    if (allProfilesInSlot == false)
                    {
                        return;
                    }
                }

                // Unless setup is forced, it also waits until localPlayerSeen is set.
                if (ignoreSlotRequirement == false && localPlayerSeen == false)
                {
                    return;
                }

                // Walks the slots in order, looking in each for the slotted profile it holds. The
                // outer loop stops at the slot whose profile has the host's PlayerId. The inner
                // search resets the variable for every slot it checks.
                INetworkProfile hostProfile = null;
                for (int i = 0; i < MaxPlayers; i++)
                {
                    hostProfile = null;
                    for (int j = 0; j < profiles.Count; j++)
                    {
                        INetworkProfile profile = profiles[j];
                        if (profile.Slot == i &&
                            (profile.MultiplayerProfileState & MultiplayerProfileState.Slot) ==
                            MultiplayerProfileState.Slot)
                        {
                            hostProfile = profile;
                            break;
                        }
                    }

                    if (hostProfile !=
                        null &&
                        hostProfile.PlayerId ==
                        HostProfile.PlayerId)
                    {
                        break;
                    }
                }

                // The host's UnlockableSettings supply the avatar pool, so setup cannot go on
                // without them.
                if (hostProfile == null || hostProfile.UnlockableSettings == null)
                {
                    return;
                }

                // Works on a shuffled copy of the host's available avatars. Characters already
                // held by profiles are taken out of it, and empty slots draw from its front.
                // Unclaimed slots therefore get distinct random avatars until the pool is empty,
                // after which they get 0.
                List<int> availableCharacterIndexes =
                    new List<int>(hostProfile.UnlockableSettings.AvailableAvatars);
                RandomHelper.SharedRandom.Shuffle(availableCharacterIndexes);
                // closedSlots is created on first use with every slot open, because each empty
                // slot below reads closedSlots[i].
                if (closedSlots == null)
                {
                    closedSlots = new bool[MaxPlayers];
                    for (int i = 0; i < MaxPlayers; i++)
                    {
                        closedSlots[i] = false;
                    }
                }

                // Players start in the middle column. With 7 columns, integer division gives 3;
                // with 6 columns it also gives 3.
                int startingColumn = this.Settings.MatchModeSettings.NumberOfColumns / 2;
                // Builds one player for each slot index from 0 to MaxPlayers-1. Each player and
                // its SessionPlayerState are appended in slot order.
                for (int i = 0; i < MaxPlayers; i++)
                {
                    INetworkProfile foundProfile = null;
                    for (int j = 0; j < profiles.Count; j++)
                    {
                        INetworkProfile profile = profiles[j];
                        if (profile.Slot == i &&
                            (profile.MultiplayerProfileState & MultiplayerProfileState.Slot) ==
                            MultiplayerProfileState.Slot)
                        {
                            foundProfile = profile;
                            break;
                        }
                    }

                    IPlayer player;
                    if (foundProfile != null)
                    {
                        // InPlayer marks that this profile now backs a player. The connected
                        // branch checks this flag so it does not attach the profile a second time.
                        foundProfile.MultiplayerProfileState |= MultiplayerProfileState.InPlayer;

                        // A Closed profile yields a Closed player with no profile and the
                        // NullController, keeping the profile's slot.
                        if (foundProfile.PlayerId.PlayerType == PlayerType.Closed)
                        {
                            player = playerFactory.Create(null, PlayerType.Closed, NullController.Instance);
                            player.Slot = foundProfile.Slot;
                        }
                        else if (foundProfile.IsLocal)
                        {
                            // A local profile takes the controller of the pendingLocalPlayers
                            // entry with the same PlayerId and clears its IsJoining flag. With no
                            // matching entry, the host's controller is used instead.
                            IController controller = null;
                            int index = 0;
                            foreach (Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> tuple in pendingLocalPlayers)
                            {
                                if (tuple.Two.PlayerId == foundProfile.PlayerId)
                                {
                                    controller = tuple.One;
                                    controller.IsJoining = false;
                                    break;
                                }

                                index++;
                            }

                            if (controller != null)
                            {
                                // The entry is removed after the foreach so the list is not
                                // changed while it is being enumerated. index holds the match
                                // position because the loop breaks before incrementing.
                                pendingLocalPlayers.RemoveAt(index);
                            }
                            else
                            {
                                controller = hostController;
                            }

                            player = playerFactory.Create(foundProfile, PlayerType.Local, controller);
                        }
                        else
                        {
                            // A remote profile gets a new NetworkController registered with the
                            // input manager. Its input starts paused.
                            INetworkController controller = new NetworkController(foundProfile.PlayerId);
                            controller.PauseInput = true;
                            inputManager.AddController(controller);
                            player = playerFactory.Create(foundProfile, PlayerType.Network, controller);
                        }

                        // The player built for the host's profile is kept as hostPlayer.
                        if (foundProfile.PlayerId == HostProfile.PlayerId)
                        {
                            hostPlayer = player;
                        }

                        player.CharacterIndex = foundProfile.CharacterIndex;

                        // A character held by a real profile is withdrawn from the pool so that
                        // empty slots do not reuse it.
                        if (availableCharacterIndexes.Contains(player.CharacterIndex))
                        {
                            availableCharacterIndexes.Remove(player.CharacterIndex);
                        }
                    }
                    else
                    {
                        // When no profile holds this slot, the player is Closed if closedSlots
                        // marks the slot, and None otherwise.
                        player = playerFactory.Create(
                            null,
                            closedSlots[i] ? PlayerType.Closed : PlayerType.None,
                            NullController.Instance);

                        player.Slot = i;
                        if (availableCharacterIndexes.Count > 0)
                        {
                            player.CharacterIndex = availableCharacterIndexes[0];
                            availableCharacterIndexes.RemoveAt(0);
                        }
                        else
                        {
                            player.CharacterIndex = 0;
                        }
                    }

                    // Remote profiles that are already ready start confirmed. Local players are
                    // left unconfirmed here.
                    if (foundProfile !=
                        null &&
                        foundProfile.IsReady &&
                        foundProfile.IsLocal == false)
                    {
                        player.Confirm();
                    }

                    localPlayerStates.Add(new SessionPlayerState(
                        player,
                        foundProfile,
                        roundId,
                        startingColumn));

                    players.Add(player);
                }

                // A pending desiredRoundId means the game is being joined in progress. The session
                // jumps to that round, flags every profile as needing stats, applies the
                // in-progress seeds and resets local stats, then clears the pending id.
                if (desiredRoundId.HasValue)
                {
                    UpdateRoundId(RoundChangeReason.GameInProgress, desiredRoundId.Value);

                    foreach (INetworkProfile profile in profiles)
                    {
                        profile.HistoryAckManager.NeedsStats = true;
                    }

                    UpdateSeedsForJoinInProgress();
                    UpdateLocalStatsForJoinInProgress(true);
                    desiredRoundId = null;
                }

                // The desired state is applied only after every slot has a player. Controller
                // hints and open states are updated afterwards.
                this.SessionState = desiredGameSessionState.Value;
                this.playerControllerHintWatcher.UpdateControllerHints();
                UpdateOpenStates();

                // Going straight into InGame also reports a game-start event for the mode type to
                // the service.
                if (this.SessionState == SessionState.InGame)
                {
                    NetworkMessage message = networkMessageFactory.CreateEventGameStart(this.Settings.MatchModeSettings.ModeType);
                    networkTransport.SendServiceMessage(message);
                }

                // Chat starts with the network profiles that already carry the ChatMember flag.
                StartChat();
            }
            else
            {
                // Connected, so the players already exist. Each profile that has a slot but is not
                // yet attached is attached to players[profile.Slot].
                foreach (INetworkProfile profile in profiles)
                {
                    IPlayer foundPlayer = null;
                    // Masking both flags and comparing the result with Slot alone selects profiles
                    // that have Slot but lack InPlayer.
                    if ((profile.MultiplayerProfileState & (MultiplayerProfileState.InPlayer | MultiplayerProfileState.Slot)) ==
                        MultiplayerProfileState.Slot)
                    {
                        profile.MultiplayerProfileState |= MultiplayerProfileState.InPlayer;

                        foundPlayer = players[profile.Slot];
                        // The slot player's current network controller is reused only while it is
                        // connected and still belongs to this PlayerId. Otherwise it is
                        // disconnected and removed from the input manager, and a replacement is
                        // chosen below.
                        INetworkController controller = foundPlayer.LocalController as INetworkController;
                        INetworkController controllerToUse = controller;
                        if (controller != null)
                        {
                            if (controller.IsConnected == false ||
                                controller.PlayerId != profile.PlayerId)
                            {
                                // The player has left. However, is still assigned. Was this a lag thing?
                                controller.Disconnect();
                                inputManager.RemoveController(controller);
                                controllerToUse = null;
                            }
                        }

                        // A Closed profile reverts the slot player to a closed non-player. Host
                        // readiness is then checked again because the player set has changed.
                        if (profile.PlayerId.PlayerType == PlayerType.Closed)
                        {
                            foundPlayer.RevertToNone(true);
                            UpdateHostReadiness();
                        }
                        else
                        {
                            // In a player
                            bool haveLocal = false;
                            // A local profile without a reusable controller is matched to
                            // pendingLocalPlayers by PlayerId and made local with that controller.
                            // As in the setup branch, the entry is removed only after the loop
                            // ends.
                            if (controllerToUse == null && profile.IsLocal)
                            {
                                int index = 0;
                                foreach (Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> tuple in pendingLocalPlayers)
                                {
                                    if (tuple.Two.PlayerId == profile.PlayerId)
                                    {
                                        tuple.One.IsJoining = false;
                                        haveLocal = true;
                                        AssignLocalProfileToPlayer(profile.Slot, profile, tuple.One, true);
                                        break;
                                    }

                                    index++;
                                }

                                if (haveLocal)
                                {
                                    pendingLocalPlayers.RemoveAt(index);
                                }
                            }

                            // Any other case makes the player a network player. A newly created
                            // controller stays paused until roundActuallySetup is true.
                            if (haveLocal == false)
                            {
                                if (controllerToUse == null)
                                {
                                    controllerToUse = new NetworkController(profile.PlayerId);
                                    controllerToUse.PauseInput = !roundActuallySetup;
                                    inputManager.AddController(controllerToUse);
                                }

                                foundPlayer.MakeNetwork(profile, controllerToUse);
                            }
                        }

                        // Each newly attached profile is offered to chat, but only Network-type
                        // profiles produce a message.
                        AddPlayerToChat(profile);
                    }
                    else if ((profile.MultiplayerProfileState & MultiplayerProfileState.InPlayer) ==
                        MultiplayerProfileState.InPlayer)
                    {
                        // A profile attached on an earlier call still resolves to its slot player,
                        // so its remote state is synced below.
                        foundPlayer = players[profile.Slot];
                    }

                    // For remote profiles, the character and readiness are copied onto the player
                    // on every call.
                    if (foundPlayer != null &&
                        profile.IsLocal == false)
                    {
                        foundPlayer.CharacterIndex = profile.CharacterIndex;

                        // This reads as (PlayerState == Ready) != IsReady, so Confirm or Unconfirm
                        // runs only when the player and the profile disagree.
                        if (foundPlayer.PlayerState == PlayerState.Ready != profile.IsReady)
                        {
                            if (profile.IsReady)
                            {
                                foundPlayer.Confirm();
                            }
                            else
                            {
                                foundPlayer.Unconfirm();
                            }
                        }
                    }
                }

                // On clients, slots without a human or robot follow closedSlots. A player is
                // reverted only when its Closed state differs from the flag for its slot.
                if (IsLocalPlayerHost == false)
                {
                    for (int i = 0; i < players.Count; i++)
                    {
                        IPlayer player = players[i];
                        if (player.PlayerType.IsHumanOrRobot() == false &&
                            (player.PlayerType == PlayerType.Closed) != closedSlots[i])
                        {
                            player.RevertToNone(closedSlots[i]);
                        }
                    }
                }

                this.playerControllerHintWatcher.UpdateControllerHints();
            }
        }
        /// <summary>
        /// Makes a slot player local with the given controller and resets that slot's game state.
        /// Passing true sends the slot through UpdateLocalProfile as a confirmation from the remote
        /// host, which skips the slot recording and tick increase done for local changes.
        /// </summary>
        private void AssignLocalProfileToPlayer(int slot, IPlayerProfile profile, IController controller, bool updateLocalProfile)
        {
            players[slot].MakeLocal(profile, controller);
            localPlayerStates[slot].ResetGameState();
            if (updateLocalProfile)
            { 
                UpdateLocalProfile(localPlayerStates[slot], true);
            }
        }

        #endregion Controller Management

        #region Round Management

        /// <summary>
        /// Moves every per-round structure to a new round. Calling it with the current id has no
        /// effect, so repeated calls with the same id do nothing.
        /// </summary>
        private void UpdateRoundId(RoundChangeReason changeReason, int roundId)
        {
            if (roundId == this.roundId)
            {
                return;
            }

            this.roundId = roundId;
            // Both tick counters restart at 0, and match actions from earlier rounds are dropped.
            this.dirtyTick = 0;
            this.localTick = 0;
            RemoveMatchActionsForPreviousRounds();
            // The setup and start flags are cleared, so the new round has to be set up and started
            // again.
            roundActuallySetup = false;
            roundActuallyStarted = false;

            int startingColumn = this.Settings.MatchModeSettings.NumberOfColumns / 2;
            // Each slot state takes the new id, drops pending checkpoint and spawn work, and
            // returns to the middle column.
            foreach (SessionPlayerState playerState in localPlayerStates)
            {
                playerState.RoundId = roundId;
                playerState.IsDelayedCheckpoint = false;
                playerState.IsDelayedSpawning = false;
                playerState.IsSpawning = false;
                playerState.SetPosition(startingColumn);
            }

            foreach (IPlayer player in players)
            {
                // Network players have their controllers cleared and paused for the new round.
                if (player.PlayerType == PlayerType.Network)
                {
                    INetworkController controller = player.LocalController as INetworkController;
                    controller.Clear();
                    controller.PauseInput = true;
                }
            }

            // Clear the message queue
            bool canResetPuzzle = this.Settings.MatchModeSettings.CanResetPuzzle;
            // Each profile's acks and last tick are reset. Its history is tagged with the new
            // round id and the current CanResetPuzzle setting.
            foreach (INetworkProfile profile in profiles)
            {
                profile.HistoryAckManager.ClearAcks();
                profile.LastTick = 0;
                profile.PlayerHistory.RoundId = roundId;
                profile.PlayerHistory.ResetPuzzleResetsBoard = canResetPuzzle;
                profile.MessageQueue.ClearInGameMessages();
            }

            // Reset player state
            foreach (SessionPlayerState playerState in localPlayerStates)
            {
                // Only slots that have a profile record an empty history entry and reset their
                // game state.
                if (playerState.Profile != null)
                {
                    playerState.Profile.LastTick = 0;
                    playerState.Profile.PlayerHistory.RecordEmpty();
                    playerState.ResetGameState();
                }
            }
        }

        /// <summary>
        /// Picks a slot for a joining player and returns its index in players, or -1 if none fits.
        /// Local joins try Closed slots first, and every join then tries None slots. Robot slots
        /// are used last: always for local joins, and for other joins only when
        /// treatBotSlotsAsClosed is false.
        /// </summary>
        private int FindEmptySlot(bool fromLocalPlayer)
        {
            IPlayer foundPlayer = null;
            if (fromLocalPlayer)
            {
                // Try finding a closed slot
                foundPlayer = null;
                for (int i = 0; i < players.Count; i++)
                {
                    IPlayer player = players[i];
                    if (player.PlayerType == PlayerType.Closed)
                    {
                        foundPlayer = this.Players[i];
                        break;
                    }
                }
            }

            if (foundPlayer == null)
            {
                // Try finding an empty slot
                foundPlayer = null;
                for (int i = 0; i < players.Count; i++)
                {
                    IPlayer player = players[i];
                    if (player.PlayerType == PlayerType.None)
                    {
                        foundPlayer = this.Players[i];
                        break;
                    }
                }
            }

            // Example: a remote join with treatBotSlotsAsClosed set to true and no None slot skips
            // the robot search and returns -1.
            if (foundPlayer == null &&
                (fromLocalPlayer || treatBotSlotsAsClosed == false))
            {
                // Try finding a robot
                foundPlayer = null;
                for (int i = 0; i < players.Count; i++)
                {
                    IPlayer player = players[i];
                    if (player.IsRobot)
                    {
                        foundPlayer = this.Players[i];
                        break;
                    }
                }
            }

            if (foundPlayer == null)
            {
                return -1;
            }

            // The chosen player is turned back into a position with IndexOf on players.
            return players.IndexOf(foundPlayer);
        }

        #endregion Round Management

        #region Main Logic Methods

        private IPlayer GetPlayer(IPlayerProfile profile)
        {
            return GetPlayer(profile.PlayerId);
        }
        /// <summary>
        /// Linear search for the player whose profile has this PlayerId. Players without a profile
        /// are skipped, and null is returned when nothing matches.
        /// </summary>
        private IPlayer GetPlayer(PlayerId playerId)
        {
            IPlayer foundPlayer = null;
            for (int i = 0; i < players.Count; i++)
            {
                IPlayer player = players[i];
                if (player.Profile != null &&
                    player.Profile.PlayerId == playerId)
                {
                    foundPlayer = player;
                    break;
                }
            }

            return foundPlayer;
        }

        /// <summary>
        /// Returns the first profile with this PlayerId, or null.
        /// </summary>
        private IPlayerProfile GetProfile(PlayerId playerId)
        {
            for (int i = 0; i < profiles.Count; i++)
            {
                if (profiles[i].PlayerId == playerId)
                {
                    return profiles[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Reads a flat score array made of consecutive blocks of SynchronizedStats values, one
        /// block per slot in players order. This is the layout GetStatsToSend writes. A null or
        /// empty array is ignored.
        /// </summary>
        private void ApplyRemoteStats(int[] scores, bool clearLocalStats)
        {
            if (scores == null || scores.Length == 0)
            {
                return;
            }

            StatType[] synchronizedStats = SynchronizedStats;
            int index = 0;
            // Example: 3 synchronized stats and 12 scores give 4 players. Any remainder is dropped
            // by the integer division.
            int playerCount = scores.Length / synchronizedStats.Length;
            for (int i = 0; i < playerCount; i++)
            {
                IPlayer player = players[i];
                // Players that are not network players keep their own values. With clearLocalStats
                // their stats are reset and their block is skipped. Otherwise only
                // FastestTimeToCompletePuzzleInSession and LongestTimeToBeDefeated are taken from
                // their block.
                if (player.PlayerType != PlayerType.Network)
                {
                    if (clearLocalStats)
                    {
                        player.Stats.ResetMatchStats();
                        player.Stats.ResetRoundStats();
                        index += synchronizedStats.Length;
                    }
                    else
                    {
                        IStatTracker playerStats = player.Stats;
                        for (int j = 0; j < synchronizedStats.Length; j++)
                        {
                            if (synchronizedStats[j] == StatType.FastestTimeToCompletePuzzleInSession ||
                                synchronizedStats[j] == StatType.LongestTimeToBeDefeated)
                            {
                                playerStats.Set(synchronizedStats[j], scores[index++]);
                            }
                            else
                            {
                                // index also advances for skipped entries, so the next player's
                                // block stays aligned.
                                index++;
                            }
                        }
                    }
                }
                else
                {
                    // Network players take every value in their block.
                    IStatTracker playerStats = player.Stats;
                    for (int j = 0; j < synchronizedStats.Length; j++)
                    {
                        playerStats.Set(synchronizedStats[j], scores[index++]);
                    }
                }
            }
        }

        /// <summary>
        /// Counts human or robot players and reports whether all of them are Ready. The loop stops
        /// at the first one that is not ready, so numberOfPlayers then counts only up to that
        /// player. Example: ready, not ready, ready gives false and 2.
        /// </summary>
        private bool AreAllPlayersReady(out int numberOfPlayers)
        {
            numberOfPlayers = 0;
            bool allReady = true;
            foreach (IPlayer player in this.Players)
            {
                if (player.PlayerType.IsHumanOrRobot())
                {
                    numberOfPlayers++;
                    if (player.PlayerState != PlayerState.Ready)
                    {
                        allReady = false;
                        break;
                    }
                }
            }

            return allReady;
        }

        /// <summary>
        /// Counts the slot states whose profile has PlayerType Local and returns one more than that
        /// count. With two such profiles the result is 3.
        /// </summary>
        private uint GetNextGuestId(PlayerId playerId)
        {
            uint currentMaxGuestId = 0;
            foreach (SessionPlayerState playerState in localPlayerStates)
            {
                if (playerState.Profile != null &&
                    playerState.Profile.PlayerId.PlayerType == PlayerType.Local)
                {
                    currentMaxGuestId++;
                }
            }

            return currentMaxGuestId + 1;
        }

        /// <summary>
        /// Writes each player's synchronized stats in slot order into an array sized for
        /// MaxPlayers. With 4 slots and 3 stats that is 12 entries, and entries beyond
        /// players.Count stay 0.
        /// </summary>
        private int[] GetStatsToSend()
        {
            StatType[] synchronizedStats = SynchronizedStats;
            int[] returnValue = new int[MaxPlayers * synchronizedStats.Length];
            int index = 0;
            for (int i = 0; i < players.Count; i++)
            {
                IStatTracker playerStats = players[i].Stats;
                for (int j = 0; j < synchronizedStats.Length; j++)
                {
                    returnValue[index++] = playerStats.Get(synchronizedStats[j]);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Renumbers guest ids from 1 to n for the Local profiles that are children of the given
        /// parent and have no AdditionalData, in SecondaryIdComparison order. reusableProfiles is a
        /// shared scratch list, emptied both before and after.
        /// </summary>
        private void UpdateGuestIds(PlayerId parentPlayerId)
        {
            reusableProfiles.Clear();
            for (int i = 0; i < profiles.Count; i++)
            {
                INetworkProfile profile = profiles[i];
                if (profile.PlayerId.IsChildOf(parentPlayerId) &&
                    profile.PlayerId.PlayerType == PlayerType.Local &&
                    profile.AdditionalData == null)
                {
                    reusableProfiles.Add(profile);
                }
            }

            if (reusableProfiles.Count > 1)
            {
                reusableProfiles.Sort(SecondaryIdComparison);
            }

            for (int i = 0; i < reusableProfiles.Count; i++)
            {
                reusableProfiles[i].GuestId = (uint)(i + 1);
            }

            reusableProfiles.Clear();
        }

        /// <summary>
        /// Acts only when the local machine hosts, the host profile is ready, the session is in the
        /// lobby, and every human or robot player is ready. In that case the host player is
        /// unconfirmed and a notification saying so is queued.
        /// </summary>
        private void UpdateHostReadiness()
        {
            int numberOfPlayers = 0;
            if (IsLocalPlayerHost &&
                HostProfile.IsReady &&
                this.Host != null &&
                this.SessionState == SessionState.InLobby &&
                AreAllPlayersReady(out numberOfPlayers))
            {
                this.Host.Unconfirm();
                Notification notification = notificationFactory.CreatePlayerUnreadiedNotification(this.Host);
                notificationManager.AddNotification(notification);
            }
        }

        /// <summary>
        /// Asks the slot state whether it has changes to send, then applies the follow-up work
        /// those changes require.
        /// </summary>
        private void UpdateLocalProfile(SessionPlayerState playerState, bool confirmationFromRemoteHost)
        {
            INetworkProfile replacedProfile;
            bool slotStateChanged;
            bool ranksChanged;
            // Puzzle settings are passed only when rows are added in TugOfWar style; otherwise
            // null is passed.
            PuzzleSettings puzzleSettings = this.Settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.TugOfWar ? this.Settings.PuzzleSettings : null;
            if (playerState.NeedToSendStateChanges(
                puzzleSettings,
                this.SessionState == SessionState.InLobby,
                this.SessionState == SessionState.InGame && this.HasGameStarted,
                out replacedProfile,
                out slotStateChanged,
                out ranksChanged))
            {
                // A slot change resets spawning and recentres the slot. It also recalculates
                // network max players and controller hints. During a game it restarts the
                // profile's history, and once the game has started with puzzle settings it injects
                // the initial puzzle segments.
                if (slotStateChanged)
                {
                    UpdateHostReadiness();
                    playerState.IsDelayedCheckpoint = false;
                    playerState.IsDelayedSpawning = false;
                    playerState.IsSpawning = false;
                    playerState.SetPosition(this.Settings.MatchModeSettings.NumberOfColumns / 2);
                    UpdateNetworkMaxPlayersFromLocal(true, true);
                    this.playerControllerHintWatcher.UpdateControllerHints();

                    INetworkProfile profile = playerState.Profile;
                    if (profile != null &&
                        this.SessionState == SessionState.InGame)
                    {
                        profile.PlayerHistory.ClearHistory();
                        profile.PlayerHistory.RecordEmpty();
                        profile.PlayerHistory.ResetPuzzleResetsBoard = this.Settings.MatchModeSettings.CanResetPuzzle;

                        if (puzzleSettings != null &&
                            this.HasGameStarted)
                        {
                            playerState.InjectInitialPuzzleSegments();
                        }
                    }
                }

                // A replaced profile is removed from every ack manager. A network profile leaves
                // the session through a service message; any other profile is removed by
                // broadcast.
                if (replacedProfile != null)
                {
                    foreach (INetworkProfile profile in profiles)
                    {
                        profile.HistoryAckManager.RemovePlayer(replacedProfile.PlayerId);
                    }

                    if (replacedProfile.PlayerId.PlayerType == PlayerType.Network)
                    {
                        NetworkMessage message = networkMessageFactory.CreateNetworkLeaveSession(SessionId, new PlayerId[] { replacedProfile.PlayerId });
                        networkTransport.SendServiceMessage(message);
                    }
                    else
                    {
                        this.BroadcastRemoveProfile(replacedProfile);
                    }

                    UpdateNetworkMaxPlayersFromLocal(true, true);
                    this.playerControllerHintWatcher.UpdateControllerHints();
                    UpdateHostReadiness();
                }

                // The block below handles changes made on this machine, as opposed to
                // confirmations from the remote host.
                if (confirmationFromRemoteHost == false)
                {
                    INetworkProfile profile = playerState.Profile;
                    if (profile != null)
                    {
                        // The host records the slot as this state's position in localPlayerStates,
                        // together with the round the profile first plays.
                        if (IsLocalPlayerHost &&
                            (profile.MultiplayerProfileState & MultiplayerProfileState.Slot) !=
                            MultiplayerProfileState.Slot)
                        {
                            // Record the slot
                            profile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
                            profile.Slot = localPlayerStates.IndexOf(playerState);
                            profile.FirstPlayedRoundId = GetRoundForJoiningPlayer();

                            // A character index of 12 is replaced. It is set to -1 and passed to
                            // EnsureUniqueCharacters, and the result is copied to the slot state
                            // and the slot player.
                            if (profile.CharacterIndex == 12)
                            {
                                profile.CharacterIndex = -1;
                                this.EnsureUniqueCharacters(profile, -1, true);
                                playerState.UpdateCharacter();
                                this.Players[profile.Slot].CharacterIndex = profile.CharacterIndex;
                            }
                        }

                        // Each local change advances localStateTick. localStateOnlyTick and the
                        // profile's IntroductionTick take the new value, and the next outgoing
                        // message is flagged.
                        this.localStateTick++;
                        this.localStateOnlyTick = this.localStateTick;
                        profile.IntroductionTick = this.localStateTick;

                        this.newInputSinceLastNetworkMessage = true;
                    }
                }
            }

            // Accumulates the flag; once it is set, this call never clears it.
            this.ranksChanged = this.ranksChanged ? true : ranksChanged;

            // For this machine's own profile while connected, the microphone follows VoiceState.
            // IsMutingLocalMachine holds the last state applied, so StartListening or
            // StopListening is called only when the state changes.
            if (playerState.Profile != null &&
                LocalProfile.PlayerId == playerState.Profile.PlayerId &&
                IsSessionConnected)
            {
                // Handle microphone updates
                INetworkProfile networkProfile = playerState.Profile;
                bool isMutedLocally = networkProfile.VoiceState == VoiceState.Muted;
                bool isMutingMachine = networkProfile.IsMutingLocalMachine;
                if (isMutedLocally != isMutingMachine)
                {
                    if (isMutedLocally)
                    {
                        microphone.StopListening();
                    }
                    else
                    {
                        microphone.StartListening();
                    }

                    networkProfile.IsMutingLocalMachine = isMutedLocally;
                }
            }
        }

        /// <summary>
        /// Advances the configuration modifier to the daily one if it is enabled, and otherwise to
        /// a random one from the session's randomHelper. It then draws the next puzzle id, appends
        /// it to AllPuzzleIds, raises the difficulty and returns the id.
        /// </summary>
        private int AddPuzzleSegment()
        {
            ConfigurationModifierSettings configuration = this.Settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;
            PuzzleSettings puzzleSettings = this.Settings.PuzzleSettings;
            if (configuration.IsDailyModifierEnabled)
            {
                configuration.UpdateToDailyModifier();
            }
            else
            {
                configuration.UpdateToRandom(randomHelper);
            }

            int puzzleId = puzzleModeFactory.GetNextPuzzleID(this.randomHelper, puzzleSettings, configuration);
            puzzleSettings.AllPuzzleIds.Add(puzzleId);
            puzzleSettings.IncrementPuzzleDifficulty();

            return puzzleId;
        }

        /// <summary>
        /// Queues one reliable copy for each remote machine, using only non-local Network profiles
        /// that are their own MachineParentId. The shared isNewMessage flag makes localStateTick
        /// advance once for the first copy, so all copies carry the same tick.
        /// </summary>
        private void BroadcastMessage(NetworkMessage message)
        {
            bool isNewMessage = true;
            foreach (INetworkProfile profile in profiles)
            {
                if (profile.IsLocal == false &&
                    profile.PlayerId.PlayerType == PlayerType.Network &&
                    profile.PlayerId == profile.MachineParentId)
                {
                    SendMessageReliable(message, profile, ref isNewMessage);
                }
            }
        }

        /// <summary>
        /// Increases the tick when the flag is set and then clears the flag. The message is queued
        /// under that tick, and LocalStateHistoryTick is only ever raised, never lowered.
        /// </summary>
        private void SendMessageReliable(NetworkMessage message, INetworkProfile profile, ref bool updateNeeded)
        {
            if (updateNeeded)
            {
                localStateTick++;
                updateNeeded = false;
            }

            profile.MessageQueue.AddMessage(new QueuedMessage(localStateTick, message));
            if (profile.LocalStateHistoryTick < localStateTick)
            {
                profile.LocalStateHistoryTick = localStateTick;
            }
        }

        /// <summary>
        /// A message for a single recipient always gets a new tick.
        /// </summary>
        private void SendMessageReliable(NetworkMessage message, INetworkProfile profile)
        {
            bool updateNeeded = true;
            SendMessageReliable(message, profile, ref updateNeeded);
        }

        /// <summary>
        /// Redirects the message to the profile's machine parent. Nothing is sent if either profile
        /// cannot be found.
        /// </summary>
        private void SendMessageReliable(NetworkMessage message, PlayerId playerId)
        {
            // This only works if the profile already exists
            INetworkProfile profile = this.GetProfile(playerId) as INetworkProfile;
            if (profile != null &&
                profile.PlayerId != profile.MachineParentId)
            {
                profile = this.GetProfile(profile.MachineParentId) as INetworkProfile;
            }

            if (profile != null)
            {
                SendMessageReliable(message, profile);
            }
        }

        /// <summary>
        /// Only Network-type profiles are added to the service chat.
        /// </summary>
        private void AddPlayerToChat(INetworkProfile profile)
        {
            if (profile.PlayerId.PlayerType == PlayerType.Network)
            {
                NetworkMessage message = networkMessageFactory.CreateChatAddPlayer(profile.PlayerId);
                networkTransport.SendServiceMessage(message);
            }
        }

        /// <summary>
        /// A removal is sent only for Network profiles that carry the ChatMember flag.
        /// </summary>
        private void RemovePlayerFromChat(INetworkProfile profile)
        {
            if (profile.PlayerId.PlayerType == PlayerType.Network &&
                (profile.MultiplayerProfileState & MultiplayerProfileState.ChatMember) ==
                MultiplayerProfileState.ChatMember)
            {
                NetworkMessage message = networkMessageFactory.CreateChatRemovePlayer(profile.PlayerId);
                networkTransport.SendServiceMessage(message);
            }
        }

        /// <summary>
        /// Sends a chat start listing the Network profiles that have the ChatMember flag. The
        /// message is sent even when that list is empty.
        /// </summary>
        private void StartChat()
        {
            List<PlayerId> playerIds = new List<PlayerId>();
            foreach (INetworkProfile profile in profiles)
            {
                if (profile.PlayerId.PlayerType == PlayerType.Network &&
                    (profile.MultiplayerProfileState & MultiplayerProfileState.ChatMember) ==
                    MultiplayerProfileState.ChatMember)
                {
                    playerIds.Add(profile.PlayerId);
                }
            }

            NetworkMessage message = networkMessageFactory.CreateChatStart(playerIds.ToArray());
            networkTransport.SendServiceMessage(message);
        }

        /// <summary>
        /// For local players, stats are reset if requested. In TugOfWar mode, segments cleared and
        /// rows are both set to joinInProgressPuzzlePosition and the slot's game state is reset.
        /// playerIndex counts every player, so localPlayerStates[playerIndex] refers to the same
        /// position.
        /// </summary>
        private void UpdateLocalStatsForJoinInProgress(bool clearStats)
        {
            int playerIndex = 0;
            int puzzlePosition;
            foreach (IPlayer player in this.Players)
            {
                if (player.PlayerType == PlayerType.Local)
                {
                    if (clearStats)
                    {
                        player.Stats.ResetMatchStats();
                        player.Stats.ResetRoundStats();
                    }

                    if (this.Settings.MatchModeSettings.ModeType == ModeType.TugOfWar)
                    {
                        puzzlePosition = joinInProgressPuzzlePosition;
                        player.Stats.Set(StatType.SegmentsClearedInRound, puzzlePosition);
                        player.Stats.Set(StatType.RowsInRound, puzzlePosition);
                        localPlayerStates[playerIndex].ResetGameState();
                    }
                }

                playerIndex++;
            }
        }

        /// <summary>
        /// Copies the in-progress seeds by slot, up to the shorter of the two lists. Example: 3
        /// seeds and 4 players seed only the first 3.
        /// </summary>
        private void UpdateSeedsForJoinInProgress()
        {
            if (inProgressSettings.Seeds != null)
            {
                for (int i = 0; i < inProgressSettings.Seeds.Count && i < players.Count; i++)
                {
                    players[i].RandomHelperFactory.SetIncrementingSeed(inProgressSettings.Seeds[i]);
                }
            }
        }

        /// <summary>
        /// With UseSameBoards, one fresh seed is given to all MaxPlayers slots. Otherwise every
        /// player is seeded with 0.
        /// </summary>
        private void UpdateSeedsForRoundStart()
        {
            if (this.Settings.MatchModeSettings.MatchLimitSetting.UseSameBoards)
            {
                int seed = RandomHelper.GetNewRandomSeed();
                for (int i = 0; i < MaxPlayers; i++)
                {
                    players[i].RandomHelperFactory.SetIncrementingSeed(seed);
                }
            }
            else
            {
                for (int i = 0; i < players.Count; i++)
                {
                    players[i].RandomHelperFactory.SetIncrementingSeed(0);
                }
            }
        }

        #endregion Main Logic Methods

        #endregion Methods
    }
}
