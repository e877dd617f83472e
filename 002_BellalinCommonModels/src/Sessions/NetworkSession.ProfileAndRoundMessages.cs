/*
 * Processes incoming profile-removal, round-state, settings, slot, state-window and voice messages
 * for the session, plus the host-side helpers that build and apply game and lobby state messages.
 * Round, settings and slot messages are acted on only when their sender is the host profile. A
 * removal from a sender with no known profile is stored in unsolicitedMessages and replayed later
 * by RunUnsolicitedMessagesForPlayer. Handlers that change local state advance localStateTick,
 * copy it into localStateOnlyTick and set newInputSinceLastNetworkMessage, which marks that there
 * is news to send. RemoveProfile is the shared teardown path: it detaches the player and its
 * controller, then removes the player's guests by calling itself again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Matches.Targeters;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Sessions
{
	public partial class NetworkSession : ISession, IDisposable
	{
		/// <summary>
		/// A removal is accepted from the host, or from a non-host when the removed player is the
		/// sender itself, a child of the sender, or a profile whose MachineParentId is the sender.
		/// Anything else is ignored.
		/// </summary>
		private void OnRemoveProfileMessage(RemoveProfileNetworkMessage message)
		{
			IPlayerProfile profile = GetProfile(message.Sender);
			if (profile == null)
			{
				// The sender's profile is not known yet, so the message is kept for
				// RunUnsolicitedMessagesForPlayer to replay once that profile exists.
				RememberUnsolicitedMessage(message);
				return;
			}
			bool senderIsHost = HostProfile.PlayerId == profile.PlayerId;
			bool relevantToLocal = message.Player.IsChildOf(profile.PlayerId) || message.Player == profile.PlayerId;
			if (!senderIsHost && !relevantToLocal)
			{
				// A non-host may also remove a profile that is hosted on its own machine, which is
				// matched through MachineParentId.
				INetworkProfile msgProfile = GetProfile(message.Player) as INetworkProfile;
				if (msgProfile != null && msgProfile.MachineParentId == message.Sender)
				{
					relevantToLocal = true;
				}
			}
			if (!senderIsHost && !relevantToLocal)
			{
				return;
			}
			// In the tuple, One is the controller, Two is the profile matched by PlayerId and
			// Three is the network profile. A pending local join for the removed player is
			// cancelled, and a rejection notification is shown.
			Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> pendingPlayer = null;
			for (int i = 0; i < pendingLocalPlayers.Count; i++)
			{
				if (pendingLocalPlayers[i].Two.PlayerId == message.Player)
				{
					pendingPlayer = pendingLocalPlayers[i];
					break;
				}
			}
			if (pendingPlayer != null)
			{
				pendingPlayer.One.IsJoining = false;
				pendingLocalPlayers.Remove(pendingPlayer);
				Notification notification = notificationFactory.CreatePlayerRejectedNotification();
				notificationManager.AddNotification(notification);
			}
			// When the host removes the local profile, the session is cancelled with ErrorBooted
			// and no other cleanup runs here.
			if (senderIsHost && LocalProfile.PlayerId == message.Player)
			{
				CancelNetworkSessionWithError(SessionState.ErrorBooted);
				return;
			}
			// When the host removes an unrelated player that still exists, only a booted
			// notification is shown and the profile stays in place. If GetPlayer returns null,
			// nothing more happens.
			if (senderIsHost && !relevantToLocal)
			{
				IPlayer otherPlayer = GetPlayer(message.Player);
				if (otherPlayer != null)
				{
					Notification bootedNotification = notificationFactory.CreatePlayerBootedNotification(otherPlayer);
					notificationManager.AddNotification(bootedNotification);
					return;
				}
			}
			else
			{
				// The profile is removed along with its guests, and the remaining guest ids under
				// the parent are updated. Players are then rebuilt, and the host may go back to
				// the lobby if too few players remain.
				RemoveProfile(message.Player);
				if (message.Player.HasParent)
				{
					UpdateGuestIds(message.Player.ParentPlayer);
				}
				UpdatePlayersFromProfiles(false);
				ReturnToLobbyIfOnlyPlayer();
			}
		}

		/// <summary>
		/// Applies the host's round-over state: handicap floor, round id, limit and puzzle
		/// settings, per-player seeds, active avatar, winner and taunt. RoundChange is raised last
		/// with RoundOver.
		/// </summary>
		private void OnRoundChangeMessage(RoundStateNetworkMessage message)
		{
			IPlayerProfile profile = GetProfile(message.Sender);
			if (profile == null || HostProfile.PlayerId != profile.PlayerId)
			{
				return;
			}
			HandicapFloor = message.HandicapFloor;
			UpdateRoundId(RoundChangeReason.RoundChange, message.RoundId);
			if (message.MatchModeLimitSettings != null)
			{
				Settings.MatchModeSettings.MatchLimitSetting.UpdateTo(message.MatchModeLimitSettings, null);
			}
			if (message.PuzzleSettings != null)
			{
				Settings.PuzzleSettings = message.PuzzleSettings;
			}
			// While inProgressSettings is set, the message is stored there and each seed is
			// advanced in place. int.MaxValue wraps to 1 instead of overflowing, so 41 becomes 42
			// and 2147483647 becomes 1. The stored message is this same object, so it holds the
			// advanced seeds.
			if (inProgressSettings != null)
			{
				inProgressSettings = message;
				if (message.Seeds != null)
				{
					for (int i = 0; i < message.Seeds.Count; i++)
					{
						if (int.MaxValue == message.Seeds[i])
						{
							message.Seeds[i] = 1;
						}
						else
						{
							message.Seeds[i]++;
						}
					}
				}
			}
			// Seeds are paired with players by index, up to the shorter list. With 3 seeds and 4
			// players, only players 0 to 2 are synced, and a seed is written only when it differs.
			if (message.Seeds != null)
			{
				int j = 0;
				int pairedCount = Math.Min(message.Seeds.Count, players.Count);
				while (j < pairedCount)
				{
					int incrementingSeed = players[j].RandomHelperFactory.GetIncrementingSeed(false);
					int messageSeed = message.Seeds[j];
					if (incrementingSeed != messageSeed)
					{
						players[j].RandomHelperFactory.SetIncrementingSeed(messageSeed);
					}
					j++;
				}
			}
			ActiveAvatar = message.ActiveAvatar;
			lastWinner = message.LastWinner;
			lastTaunt = message.Taunt;
			// The delegate is copied to a local, so a handler removed between the null check and
			// the call cannot cause a null reference.
			EventHandler<RoundChangeEventArgs> roundChangeEvent = this.RoundChange;
			if (roundChangeEvent != null)
			{
				IPlayer winner = GetPlayer(message.LastWinner);
				roundChangeEvent(this, new RoundChangeEventArgs(RoundChangeType.RoundOver, winner, message.Taunt, message.RoundId));
			}
		}

		/// <summary>
		/// The mode index must fall inside MatchModesAvailable. Otherwise the whole message is
		/// dropped before any state, including closedSlots, is changed.
		/// </summary>
		private void OnSettingsChangeMessage(RoundStateNetworkMessage message)
		{
			IPlayerProfile profile = GetProfile(message.Sender);
			if (profile == null || HostProfile.PlayerId != profile.PlayerId)
			{
				return;
			}
			int modeIndex = (int)message.ModeType;
			if (modeIndex < 0 || modeIndex >= Settings.MatchModesAvailable.Count())
			{
				return;
			}
			closedSlots = message.ClosedSlots;
			bool clearSettings = false;
			// A mode switch replaces the mode settings, marks the player settings as an online
			// session and rebuilds the simulation targeter. It also sets clearSettings, so puzzle
			// settings are reset when the message carries none.
			if (Settings.MatchModeSettings.ModeType != message.ModeType)
			{
				Settings.MatchModeSettings = Settings.MatchModesAvailable[modeIndex];
				Settings.MatchPlayerSettings.OnlineSession = true;
				networkSimulationTargeter.SimulationTargeter = SimulationTargeterFactory.GetSimulationTargeter(Settings);
				clearSettings = true;
			}
			if (message.MatchModeLimitSettings != null)
			{
				MatchModeLimitSettings matchLimit = Settings.MatchModeSettings.MatchLimitSetting;
				MatchModeLimitSettings otherLimit = message.MatchModeLimitSettings;

				// Unlike OnRoundChangeMessage, which passes null, this passes a callback that does
				// nothing for each updated key.
				matchLimit.UpdateTo(otherLimit, delegate(StringId k, object e)
				{
				});
			}
			if (message.PuzzleSettings != null)
			{
				Settings.PuzzleSettings = message.PuzzleSettings;
			}
			else if (clearSettings)
			{
				Settings.PuzzleSettings = new PuzzleSettings();
			}
			// Players are rebuilt from profiles only while the session is connected.
			if (IsSessionConnected)
			{
				UpdatePlayersFromProfiles(false);
			}
		}

		/// <summary>
		/// PlayerIds, Characters and RoundJoined are parallel per-slot arrays, and only their
		/// common length is used. With 4 ids, 4 characters and 3 round entries, slots 0 to 2 are
		/// read.
		/// </summary>
		private void OnSlotChangeMessage(SlotChangeNetworkMessage message)
		{
			if (message.Sender != HostProfile.PlayerId)
			{
				return;
			}
			bool hostOnlyProfileChanged = false;
			bool playersNeedUpdating = false;
			int slotCount = Math.Min(message.PlayerIds.Length, Math.Min(message.Characters.Count(), message.RoundJoined.Count()));
			for (int i = 0; i < slotCount; i++)
			{
				PlayerId playerId = message.PlayerIds[i];
				INetworkProfile profile = LocalProfile;
				bool setAllInformation = false;
				if (profile.PlayerId == playerId)
				{
					// localPlayerSeen is set here once the host lists the local profile. Nothing
					// in this method clears it.
					localPlayerSeen = true;
					// The local profile takes the host's slot data unless its state carries the
					// BotKickedNotification flag.
					if ((profile.MultiplayerProfileState & MultiplayerProfileState.BotKickedNotification) != MultiplayerProfileState.BotKickedNotification)
					{
						setAllInformation = true;
						hostOnlyProfileChanged = true;
					}
				}
				else
				{
					Utilities.Tuple<IController, IPlayerProfile, INetworkProfile> pendingPlayer = null;
					for (int j = 0; j < pendingLocalPlayers.Count; j++)
					{
						if (pendingLocalPlayers[j].Two.PlayerId == playerId)
						{
							pendingPlayer = pendingLocalPlayers[j];
							break;
						}
					}
					// A pending local join listed in slot i is completed only if players has an
					// entry at i. A guest (HasParent) leaves the pending list and is assigned to
					// player i, and its updated profile is read back. Otherwise the pending
					// network profile (Three) gets the data.
					if (pendingPlayer != null && players.Count > i)
					{
						if (playerId.HasParent)
						{
							pendingPlayer.One.IsJoining = false;
							pendingLocalPlayers.Remove(pendingPlayer);
							players[i].CharacterIndex = message.Characters[i];
							AssignLocalProfileToPlayer(i, pendingPlayer.Two, pendingPlayer.One, true);
							profile = localPlayerStates[i].Profile;
						}
						else
						{
							profile = pendingPlayer.Three;
							players[i].CharacterIndex = message.Characters[i];
						}
						setAllInformation = true;
					}
					else if (players.Count > i)
					{
						// For any other slot, only a non-human player whose profile matches the
						// listed id takes the host's character.
						IPlayer player = players[i];
						if (player.Profile != null && player.Profile.PlayerId == playerId && !player.PlayerTypeForDisplay.IsHuman() && player.CharacterIndex != message.Characters[i])
						{
							player.CharacterIndex = message.Characters[i];
						}
					}
				}
				// An accepted slot writes character, slot, flags and first round into the profile.
				// It advances the local state tick and stamps it as IntroductionTick, marking a
				// change to send.
				if (setAllInformation)
				{
					profile.CharacterIndex = message.Characters[i];
					profile.Slot = i;
					profile.MultiplayerProfileState |= (MultiplayerProfileState.CharacterIndex | MultiplayerProfileState.Slot);
					profile.FirstPlayedRoundId = message.RoundJoined[i];
					playersNeedUpdating = true;
					localStateTick++;
					localStateOnlyTick = localStateTick;
					profile.IntroductionTick = localStateTick;
					newInputSinceLastNetworkMessage = true;
				}
			}
			// After the local profile takes a slot, the first other profile that also claims that
			// slot (Slot flag set) is removed. The break limits this to one.
			if (hostOnlyProfileChanged)
			{
				int k = 0;
				int count = profiles.Count;
				while (k < count)
				{
					PlayerId profilePlayerId = profiles[k].PlayerId;
					if (profilePlayerId != LocalProfile.PlayerId && (profiles[k].MultiplayerProfileState & MultiplayerProfileState.Slot) == MultiplayerProfileState.Slot && profiles[k].Slot == LocalProfile.Slot)
					{
						RemoveProfile(profilePlayerId);
						break;
					}
					k++;
				}
			}
			if (playersNeedUpdating)
			{
				UpdatePlayersFromProfiles(false);
			}
			// Until the host lists the local profile, every slot message advances the tick and
			// restamps the local IntroductionTick.
			if (!localPlayerSeen)
			{
				localStateTick++;
				localStateOnlyTick = localStateTick;
				LocalProfile.IntroductionTick = localStateTick;
			}
		}

		/// <summary>
		/// StateAckAck only ever increases. A StateAckTick is accepted only if it is newer than the
		/// recorded one and not beyond localStateTick. With recorded 10 and local 15, 12 is
		/// accepted, queued messages up to tick 12 are cleared and an ack-ack is flagged. A value
		/// of 17 is not accepted.
		/// </summary>
		private void HandleStateAck(INetworkProfile networkProfile, uint stateAckAck, uint stateAckTick, bool hasOtherChanges)
		{
			if (stateAckAck > networkProfile.HistoryAckManager.StateAckAck)
			{
				networkProfile.HistoryAckManager.StateAckAck = stateAckAck;
			}
			if (stateAckTick > networkProfile.HistoryAckManager.StateAckTick && stateAckTick <= localStateTick)
			{
				networkProfile.HistoryAckManager.IsStateAckAckNeeded = true;
				networkProfile.HistoryAckManager.StateAckTick = stateAckTick;
				networkProfile.MessageQueue.ClearMessagesEqualToOrOlderThan(stateAckTick);
				newInputSinceLastNetworkMessage = true;
				return;
			}
			// Repeating the same ack with nothing else new counts as unsolicited. Once the count
			// exceeds MaxUnsolicitedAckAckCount, an ack-ack is forced and the counter resets.
			if (stateAckTick == networkProfile.HistoryAckManager.StateAckTick && !hasOtherChanges && !networkProfile.HistoryAckManager.IsStateAckAckNeeded)
			{
				networkProfile.HistoryAckManager.UnsolicitedAckAcks++;
				if (networkProfile.HistoryAckManager.UnsolicitedAckAcks > MaxUnsolicitedAckAckCount)
				{
					networkProfile.HistoryAckManager.IsStateAckAckNeeded = true;
					networkProfile.HistoryAckManager.UnsolicitedAckAcks = 0;
				}
			}
		}

		/// <summary>
		/// Messages from unknown senders are dropped here, not stored. Voice data is played before
		/// acks are handled, and a newer history tick is passed as hasOtherChanges.
		/// </summary>
		private void OnStateWindowMessage(StateWindowNetworkMessage message)
		{
			IPlayerProfile profile = GetProfile(message.Sender);
			if (profile == null)
			{
				return;
			}
			if (message.MessageType == NetworkMessageType.StateWindowWithVoiceData)
			{
				PlayVoiceData(profile, message.CompressedDataSize, message.CompressedData);
			}
			INetworkProfile networkProfile = profile as INetworkProfile;
			HandleStateAck(networkProfile, message.StateAckAck, message.StateAckTick, message.StateHistoryTick > networkProfile.HistoryAckManager.StateHistoryTick);
			// Only windows with a newer history tick are applied. The previous tick is saved
			// before it is overwritten, so ApplyMessages receives the tick held before this
			// message.
			if (message.StateHistoryTick > networkProfile.HistoryAckManager.StateHistoryTick)
			{
				newInputSinceLastNetworkMessage = true;
				uint previousStateHistoryTick = networkProfile.HistoryAckManager.StateHistoryTick;
				networkProfile.HistoryAckManager.StateHistoryTick = message.StateHistoryTick;
				if (message.StateMessages != null)
				{
					foreach (NetworkMessage stateMessage in message.StateMessages)
					{
						// Each embedded message goes back through HandleMessage, so it can reach
						// the other handlers in this class.
						HandleMessage(stateMessage);
					}
				}
				if (message.MessageQueue != null && !message.MessageQueue.IsEmpty)
				{
					foreach (NetworkMessage applyMessage in message.MessageQueue.ApplyMessages(previousStateHistoryTick))
					{
						HandleMessage(applyMessage);
					}
				}
			}
		}

		private void OnVoiceDataMessage(VoiceDataNetworkMessage message)
		{
			IPlayerProfile profile = GetProfile(message.Sender);
			if (profile != null)
			{
				PlayVoiceData(profile, message.CompressedDataSize, message.CompressedData);
			}
		}

		/// <summary>
		/// Only the host runs this, and nothing changes when the changed profile's CharacterIndex
		/// equals 12. The cache starts as every available avatar, and characters held by other
		/// humans are then removed from it.
		/// </summary>
		private void EnsureUniqueCharacters(INetworkProfile changedProfile, int previousCharacter, bool preserveBots)
		{
			if (!IsLocalPlayerHost || changedProfile.CharacterIndex == 12)
			{
				return;
			}
			AvailableCharactersCache.Clear();
			AvailableCharactersCache.AddRange(Settings.AvatarsAvailableInts);
			int slotNumber = 0;
			foreach (IPlayer player in Players)
			{
				if (player.PlayerTypeForDisplay.IsHuman() && player.Profile.PlayerId != changedProfile.PlayerId)
				{
					if (AvailableCharactersCache.Contains(player.CharacterIndex))
					{
						AvailableCharactersCache.Remove(player.CharacterIndex);
					}
				}
				slotNumber++;
			}
			// With preserveBots set, bots outside the changed profile's slot also keep their
			// characters out of the pool.
			if (preserveBots)
			{
				slotNumber = 0;
				foreach (IPlayer player in Players)
				{
					if (!player.PlayerTypeForDisplay.IsHuman() && slotNumber != changedProfile.Slot && AvailableCharactersCache.Contains(player.CharacterIndex))
					{
						AvailableCharactersCache.Remove(player.CharacterIndex);
					}
					slotNumber++;
				}
			}
			// A character already taken is replaced by a random pick from the profile's filtered
			// list, avoiding previousCharacter when another choice exists. With a list of [3, 5]
			// and previous 3, the result is 5.
			if (!AvailableCharactersCache.Contains(changedProfile.CharacterIndex))
			{
				List<int> filteredAvailableAvatarList = changedProfile.UnlockableSettings.GetFilteredAvailableAvatarList(AvailableCharactersCache);
				if (filteredAvailableAvatarList.Count > 1 && filteredAvailableAvatarList.Contains(previousCharacter))
				{
					filteredAvailableAvatarList.Remove(previousCharacter);
				}
				RandomHelper.SharedRandom.Shuffle(filteredAvailableAvatarList);
				changedProfile.CharacterIndex = filteredAvailableAvatarList[0];
				AvailableCharactersCache.Remove(changedProfile.CharacterIndex);
			}
			else
			{
				AvailableCharactersCache.Remove(changedProfile.CharacterIndex);
			}
			slotNumber = 0;
			IPlayer duplicatePlayer = null;
			// A bot outside the changed slot that holds the same character is recorded as the
			// duplicate, and the last match wins. Other bots' characters leave the pool. The
			// duplicate is then given a random pick filtered by the host player's unlocks.
			foreach (IPlayer player in Players)
			{
				if (!player.PlayerTypeForDisplay.IsHuman() && slotNumber != changedProfile.Slot)
				{
					if (player.CharacterIndex == changedProfile.CharacterIndex)
					{
						duplicatePlayer = player;
					}
					else if (AvailableCharactersCache.Contains(player.CharacterIndex))
					{
						AvailableCharactersCache.Remove(player.CharacterIndex);
					}
				}
				slotNumber++;
			}
			if (duplicatePlayer != null)
			{
				List<int> duplicateAvatarList = hostPlayer.Profile.UnlockableSettings.GetFilteredAvailableAvatarList(AvailableCharactersCache);
				RandomHelper.SharedRandom.Shuffle(duplicateAvatarList);
				duplicatePlayer.CharacterIndex = duplicateAvatarList[0];
			}
		}

		/// <summary>
		/// During a round, the current round id is returned unless the round has actually started
		/// and the mode waits to join. In the lobby, or in that waiting case, a round id of 7 gives
		/// 8.
		/// </summary>
		private int GetRoundForJoiningPlayer()
		{
			if (!InLobby && (!roundActuallyStarted || !Settings.MatchModeSettings.WaitToJoin))
			{
				return roundId;
			}
			return roundId + 1;
		}

		/// <summary>
		/// Voice data is skipped for a muted profile or an empty payload. It is decoded into the
		/// shared uncompressedVoiceData buffer, and the voice channel is created on first use with
		/// the configured sample rate.
		/// </summary>
		private void PlayVoiceData(IPlayerProfile profile, uint compressedDataSize, byte[] compressedData)
		{
			INetworkProfile networkProfile = profile as INetworkProfile;
			if (networkProfile.VoiceState != VoiceState.Muted && compressedDataSize > 0U)
			{
				uint uncompressedSize = microphone.TranslateRemoteVoiceData(compressedData, compressedDataSize, uncompressedVoiceData);
				if (uncompressedSize > 0U)
				{
					if (networkProfile.VoiceChannel == null)
					{
						networkProfile.VoiceChannel = voiceChannelFactory.CreateVoiceChannel(Settings.AudioSettings.VoiceSampleRate);
					}
					networkProfile.NetworkVoiceState = VoiceState.Talking;
					networkProfile.VoiceState = VoiceState.Talking;
					networkProfile.VoiceChannel.PlayVoiceData(uncompressedVoiceData, uncompressedSize);
				}
			}
		}

		/// <summary>
		/// Flags are cleared first, so a closed slot's player cannot be found by profile. It falls
		/// back to players[profile.Slot] when the saved flags had InPlayer. A network controller is
		/// disconnected and removed, and the player reverts to None.
		/// </summary>
		private void RemoveProfile(PlayerId playerId)
		{
			INetworkProfile profile = GetProfile(playerId) as INetworkProfile;
			if (profile != null)
			{
				MultiplayerProfileState multiplayerProfileState = profile.MultiplayerProfileState;
				profile.MultiplayerProfileState = MultiplayerProfileState.None;
				profiles.Remove(profile);
				UpdateMachineParentId(profile, false);
				RemoveMatchActionsForPlayer(playerId);
				IPlayer player = GetPlayer(profile);
				if (player == null && playerId.PlayerType == PlayerType.Closed && (multiplayerProfileState & MultiplayerProfileState.InPlayer) == MultiplayerProfileState.InPlayer)
				{
					player = players[profile.Slot];
				}
				if (profile.HasNetworkProfile && profile.LastRank != 0)
				{
					ranksChanged = true;
				}
				if (player != null)
				{
					INetworkController networkController = (player.LocalController as INetworkController);
					if (networkController != null)
					{
						networkController.Disconnect();
						inputManager.RemoveController(networkController);
					}
					player.RevertToNone(false);
					UpdateHostReadiness();
					UpdateNetworkMaxPlayersFromLocal(true, true);
				}
				RemovePlayerFromChat(profile);
				EnsureProfilePropertiesAreCleared(profile);
				// Guests are children of the removed id, or Local profiles whose MachineParentId
				// is that id. They are collected first because each recursive call changes
				// profiles, which cannot change during the foreach.
				List<INetworkProfile> guests = new List<INetworkProfile>();
				foreach (INetworkProfile networkProfile in profiles)
				{
					if (networkProfile.PlayerId.IsChildOf(playerId) || (networkProfile.PlayerId.PlayerType == PlayerType.Local && playerId == networkProfile.MachineParentId))
					{
						guests.Add(networkProfile);
					}
				}
				foreach (INetworkProfile guest in guests)
				{
					RemoveProfile(guest.PlayerId);
				}
			}
		}

		/// <summary>
		/// Seeds and round settings are updated before the message is built. The new tick is copied
		/// into both localStateOnlyTick and localRoundTick, and the message is then applied locally
		/// through OnGameStartMessage.
		/// </summary>
		private void BroadcastGameStart()
		{
			UpdateSeedsForRoundStart();
			UpdateRoundSettings();
			localStateTick++;
			localStateOnlyTick = localStateTick;
			localRoundTick = localStateTick;
			newInputSinceLastNetworkMessage = true;
			RoundStateNetworkMessage message = CreateGameStateMessage();
			OnGameStartMessage(message);
		}

		/// <summary>
		/// Winner and taunt are cleared before the lobby state is built with stats, and the state
		/// is then applied locally through OnLobbyState.
		/// </summary>
		private void BroadcastGameStop()
		{
			UpdateRoundSettings();
			lastWinner = PlayerId.Empty;
			lastTaunt = 0;
			localStateTick++;
			localStateOnlyTick = localStateTick;
			localRoundTick = localStateTick;
			newInputSinceLastNetworkMessage = true;
			RoundStateNetworkMessage message = CreateLobbyStateMessage(true);
			OnLobbyState(message);
		}

		private void BroadcastRemoveProfile(INetworkProfile profile)
		{
			NetworkMessage message = networkMessageFactory.CreateRemoveProfile(LocalProfile.PlayerId, profile.PlayerId);
			BroadcastMessage(message);
		}

		/// <summary>
		/// Seeds follow player order. A player id is included only if the player first played in a
		/// round at or before roundId (non-zero) and is human or robot. With roundId 5, a player
		/// whose first round is 6 is sent as Empty.
		/// </summary>
		private RoundStateNetworkMessage CreateGameStateMessage()
		{
			int[] statsToSend = GetStatsToSend();
			List<int> seeds = new List<int>(MaxPlayers);
			for (int i = 0; i < players.Count; i++)
			{
				seeds.Add(players[i].RandomHelperFactory.GetIncrementingSeed(false));
			}
			PlayerId[] playerIds = new PlayerId[MaxPlayers];
			for (int j = 0; j < players.Count; j++)
			{
				IPlayerProfile p = players[j].Profile;
				if (p.FirstPlayedRoundId != 0 && p.FirstPlayedRoundId <= roundId && p.PlayerId.PlayerType.IsHumanOrRobot())
				{
					playerIds[j] = p.PlayerId;
				}
				else
				{
					playerIds[j] = PlayerId.Empty;
				}
			}
			// Puzzle settings are sent only when the mode loads its board from the puzzle factory.
			return networkMessageFactory.CreateGameState(LocalProfile.PlayerId, ActiveAvatar, lastWinner, lastTaunt, playerIds, HandicapFloor, seeds, statsToSend, Settings.MatchModeSettings.ModeType, Settings.MatchModeSettings.MatchLimitSetting, Settings.MatchModeSettings.LoadBoardFromPuzzleFactory ? Settings.PuzzleSettings : null, Settings.RoundSettings, roundId, gameStartRoundId) as RoundStateNetworkMessage;
		}

		private RoundStateNetworkMessage CreateLobbyStateMessage(bool includeStatsInLobbyState)
		{
			int[] stats = includeStatsInLobbyState ? GetStatsToSend() : null;
			return this.networkMessageFactory.CreateLobbyState(LocalProfile.PlayerId, ActiveAvatar, lastWinner, stats, roundId) as RoundStateNetworkMessage;
		}

		private NetworkMessage CreateIntroductionForProfile(INetworkProfile profile)
		{
			// hasSlot is sent as whether the Slot flag is set, and readiness as IsReady while not
			// InMenu.
			return networkMessageFactory.CreateIntroduction(LocalProfile.PlayerId, profile.PlayerId, profile.CharacterIndex, (profile.MultiplayerProfileState & MultiplayerProfileState.Slot) == MultiplayerProfileState.Slot, profile.IsReady && !profile.InMenu, profile.FirstPlayedRoundId, profile.PlatformServicesType, profile.Slot, profile.Challenges.Progress.ExperienceImmediate, profile.Handicap, profile.UnlockableSettings.UnlockedAvatars, profile.AdditionalData);
		}

		/// <summary>
		/// Pruning starts only once the count reaches MaxUnsolicitedMessageCount. It then drops
		/// each message at least UnsolicitedMessageExpiryTime seconds old, and the index advances
		/// only past kept entries so RemoveAt skips nothing.
		/// </summary>
		private void ClearStaleUnsolicitedMessages()
		{
			int count = unsolicitedMessages.Count;
			if (count >= MaxUnsolicitedMessageCount)
			{
				DateTime now = DateTime.Now;
				int i = 0;
				while (i < count)
				{
					if ((now - unsolicitedMessages[i].LocalTimeReceived).TotalSeconds >= UnsolicitedMessageExpiryTime)
					{
						this.unsolicitedMessages.RemoveAt(i);
						count--;
					}
					else
					{
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Stored messages from this sender are replayed in arrival order and removed after
		/// handling. The count is captured first and is reduced on each removal.
		/// </summary>
		private void RunUnsolicitedMessagesForPlayer(PlayerId playerId)
		{
			int i = 0;
			int count = unsolicitedMessages.Count;
			while (i < count)
			{
				if (playerId == unsolicitedMessages[i].Sender)
				{
					HandleMessage(unsolicitedMessages[i]);
					unsolicitedMessages.RemoveAt(i);
					count--;
				}
				else
				{
					i++;
				}
			}
		}

		private void RememberUnsolicitedMessage(NetworkMessage message)
		{
			unsolicitedMessages.Add(message);
		}

		/// <summary>
		/// Drops pending match actions that target the player, advancing the index only past kept
		/// entries.
		/// </summary>
		private void RemoveMatchActionsForPlayer(PlayerId playerId)
		{
			int i = 0;
			int count = matchActionsPending.Count;
			while (i < count)
			{
				if (playerId == matchActionsPending[i].TargetPlayer)
				{
					matchActionsPending.RemoveAt(i);
					count--;
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Drops pending match actions whose RoundId is older than the current roundId.
		/// </summary>
		private void RemoveMatchActionsForPreviousRounds()
		{
			int i = 0;
			int count = matchActionsPending.Count;
			while (i < count)
			{
				if (matchActionsPending[i].RoundId < roundId)
				{
					matchActionsPending.RemoveAt(i);
					count--;
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Only an in-game host checks this. If fewer human or robot players remain than
		/// MinPlayers, with 1 left against a minimum of 2, the match is marked FinishedEarly and
		/// returns to the lobby.
		/// </summary>
		private void ReturnToLobbyIfOnlyPlayer()
		{
			if (SessionState == SessionState.InGame && IsLocalPlayerHost)
			{
				int count = 0;
				foreach (IPlayer player in Players)
				{
					if (player.PlayerType.IsHumanOrRobot())
					{
						count++;
					}
				}
				if (count < Settings.MatchPlayerSettings.MinPlayers)
				{
					FinishedEarly = true;
					ReturnToLobby();
				}
			}
		}
	}
}
