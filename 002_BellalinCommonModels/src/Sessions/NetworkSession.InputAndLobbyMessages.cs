/*
 * Handles incoming session messages for player input windows, introductions, lobby and round
 * state, and match actions, and performs lobby slot swaps. Each handler first resolves the
 * sender's profile and acts only on known senders. Host-authored messages are applied directly,
 * while client messages reach the local host as requests that it approves, broadcasts or answers.
 * The handlers share the players, localPlayerStates and closedSlots lists, which are kept
 * index-aligned by slot, along with the round id, the session state and the per-profile
 * HistoryAckManager counters. Actions that need a ready board are queued in matchActionsPending
 * and tied to a scheduled tick on the player's network controller.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Bellalin.Common.Models.Sessions 
{
	public partial class NetworkSession: ISession, System.IDisposable 
	{
		#region Packet Helpers

		/// <summary>
		/// Relayed windows can describe one player while coming from another machine, so Player is
		/// the target and Sender is the source. Voice data, acknowledgements and the embedded
		/// message queue are handled for any known sender. Ack counters and history are applied
		/// only while in game, in the current round, to a player with a board. Row requests are
		/// honoured only when the host sent them.
		/// </summary>
		private void OnInputWindowMessage(InputWindowNetworkMessage message) {
			IPlayerProfile targetProfile = GetProfile(message.Player);
			IPlayerProfile sourceProfile = message.Player == message.Sender ? targetProfile : GetProfile(message.Sender);
			if (sourceProfile != null) {
				if (message.MessageType == NetworkMessageType.InputWindowWithVoiceData || message.MessageType == NetworkMessageType.InputWindowWithVoiceDataAndGameState) {
					// Only the two voice-carrying message types include compressed audio; other
					// input windows skip playback.
					PlayVoiceData(sourceProfile, message.CompressedDataSize, message.CompressedData);
				}
				
				INetworkProfile sourceNetworkProfile = sourceProfile as INetworkProfile;
				
				// The state acknowledgement is processed before the state-history check, whether
				// or not the history tick advances.
				HandleStateAck(sourceNetworkProfile, message.StateAckAck, message.StateAckTick, true);
				// The queued messages are replayed only when the window's state tick is newer than
				// the last one seen from this sender, so a repeated or reordered window never
				// applies them twice.
				if (message.StateHistoryTick > sourceNetworkProfile.HistoryAckManager.StateHistoryTick) {
					
					this.newInputSinceLastNetworkMessage = true;

					uint oldTick = sourceNetworkProfile.HistoryAckManager.StateHistoryTick;
					sourceNetworkProfile.HistoryAckManager.StateHistoryTick = message.StateHistoryTick;
					if (message.MessageQueue != null && !message.MessageQueue.IsEmpty) {
						// The old tick is captured before the stored tick is overwritten so that
						// ApplyMessages can tell which queued messages are new since that point.
						IEnumerable<NetworkMessage> messages = message.MessageQueue.ApplyMessages(oldTick);
						foreach (NetworkMessage networkMessage in messages) {
							HandleMessage(networkMessage);
						}
					}					
				}

				if (targetProfile != null && message.RoundId == roundId && this.SessionState == SessionState.InGame) {
					IPlayer targetPlayer = GetPlayer(targetProfile);
					
					if (targetPlayer != null) {
						INetworkProfile targetNetworkProfile = targetProfile as INetworkProfile;
						
						// An unchanged ack tick, no history windows and a present ack set mean the
						// peer is only acknowledging, so an ack of that ack is flagged as owed.
						if (message.AckTick == targetNetworkProfile.HistoryAckManager.AckTick) {
							if (message.HistoryWindows == null) {
								if (message.HistoryAcks != null) {
									targetNetworkProfile.HistoryAckManager.IsAckAckNeeded = true;
								}
							}
						}
					
						// Ack sets replace the stored ones only when their tick is newer, and
						// AckAck below only ever moves forward.
						if (message.AckTick > targetNetworkProfile.HistoryAckManager.AckTick) {
							targetNetworkProfile.HistoryAckManager.UpdateAcks(message.HistoryAcks);
							targetNetworkProfile.HistoryAckManager.AckTick = message.AckTick;
						}

						if (message.AckAck > targetNetworkProfile.HistoryAckManager.AckAck) {
							targetNetworkProfile.HistoryAckManager.AckAck = message.AckAck;
						}
						
						// An equal history tick still lets game-state scheduling and LastTick
						// updates run, but recorded actions are applied only when the tick is
						// strictly newer.
						if (message.HistoryTick >= targetNetworkProfile.HistoryAckManager.HistoryTick) {
							int windowIndex = 0;

							// windowIndex counts every window, including ones whose profile is
							// unknown, because it selects that window's slice of the shared Scores
							// array.
							foreach (HistoryWindow playerHistory in message.HistoryWindows ?? Enumerable.Empty<HistoryWindow>()) {
								
								INetworkProfile currProfile = (playerHistory.Player == targetProfile.PlayerId) ? targetNetworkProfile : GetProfile(playerHistory.Player) as INetworkProfile;
								
								if (currProfile != null) {
									
									bool historyStarted = false;
									
									if (message.HistoryTick > targetNetworkProfile.HistoryAckManager.HistoryTick) {
										
										// Both remap flags are reset for each window and switch on
										// only once an action marks the player as started.
										bool remappedNewRow = false;
										bool remappedAddPuzzleSegment = false;
										IEnumerable<HistoryAction> historyActions = currProfile.PlayerHistory.ApplyRemoteData(playerHistory.HistoryData, playerHistory.HistoryPositionStart, playerHistory.HistoryDataLength);
										foreach (HistoryAction action in historyActions) {

											if (action.PlayerStarted) {
												
												historyStarted = true;
												remappedAddPuzzleSegment = action.HistoryType == HistoryType.BonusCheckpoint;
												remappedNewRow = Settings.MatchModeSettings.NewRowAdditionStyle == Models.Settings.NewRowAdditionStyle.TugOfWar;
												
												//get the stats for the customized Score.  It should hit last in the message for the playerHistory in consideration here
												if (message.Scores != null) {
													//Unless there are multiple players sending stats;
													int newScore = 0;
													// With one window the whole Scores array belongs to
													// it and the score follows the synchronized stats.
													// With 4 synchronized stats and a 5-long array, the
													// score is at index 4. With 2 windows and 10 scores,
													// each window gets 5, so for window 1 the stats come
													// from indices 5 to 8 and the score from index 9.
													int statsPerHistoryWindow = message.Scores.Length;
													int statOffset = 0;
													int scoreIndex = SynchronizedStats.Length;
													if (message.HistoryWindows.Length > 1) {
														statsPerHistoryWindow = message.Scores.Length / message.HistoryWindows.Length;
														statOffset = (windowIndex * statsPerHistoryWindow);
														scoreIndex = SynchronizedStats.Length + statOffset;
													}

													// When the array is too short to hold the score at
													// the computed index, no player is looked up, and
													// neither the seed nor the stats are changed.
													IPlayer player = (scoreIndex >= 0 && scoreIndex < message.Scores.Length) ? GetPlayer(currProfile) : null;
													if (player != null) {
													newScore = message.Scores[scoreIndex];

													// The received score seeds the player's incrementing
													// random helper, and the same value is stored as the
													// seed for that player's index in the in-progress
													// settings.
													player.RandomHelperFactory.SetIncrementingSeed(newScore);

													//update the game settings seeds if the current player is in the current match
													if (inProgressSettings != null && inProgressSettings.Seeds != null) {
														inProgressSettings.Seeds[this.players.IndexOf(player)] = newScore;
													}

													StatType[] syncingStats = SynchronizedStats;
													int statIndex = 0;
													IStatTracker stats = player.Stats;
													// At most one slice's worth of stats is copied. The
													// loop stops at whichever is shorter, the
													// synchronized stat list or the per-window count.
													for (int j = 0; j < syncingStats.Length && j < statsPerHistoryWindow; j++) {
														stats.Set(syncingStats[j], message.Scores[statOffset + statIndex++]);
													}
													}

												}
												
											}
											
											// After a BonusCheckpoint start, the first Fire action
											// is replayed with its Fire bit cleared and zeroed
											// extra info, and the original action is not applied.
											// The flag then clears, so later Fire actions pass
											// through unchanged.
											if (remappedAddPuzzleSegment && ActionTypeHelpers.Matches(action.Action, ActionType.Fire)) {
												remappedAddPuzzleSegment = false;												
												HistoryAction newAddSegmentAction = new HistoryAction(action.HistoryType, action.Action & ~ActionType.Fire, action.PlayerStarted, action.FirstPlayingAction, 0, 0);
												OnHistoryAction(currProfile, newAddSegmentAction);
											} else if (remappedNewRow && Bellalin.Common.Models.Players.History.HistoryType.AddPuzzleSegment == action.HistoryType) {
												
												// In tug-of-war mode, a segment is appended only
												// when the action names the next expected floor.
												// With floor 10 and 3 ids, the expected value is 13.
												// The action is always applied afterwards as type
												// None with zeroed extra info.
												int previousFloor = Settings.PuzzleSettings.PuzzleFloor + Settings.PuzzleSettings.AllPuzzleIds.Count;
												
												bool success = action.AdditionalInfo1 == previousFloor;
												
												if (success) {
													Settings.PuzzleSettings.AllPuzzleIds.Add (action.AdditionalInfo2);
												}
												
												HistoryAction newAddPuzzleSegmentAction = new HistoryAction(Bellalin.Common.Models.Players.History.HistoryType.None, action.Action, action.PlayerStarted, action.FirstPlayingAction, 0, 0);
												OnHistoryAction(currProfile, newAddPuzzleSegmentAction);
											} else {
												// When no scores accompany the window, the
												// initial-info action's first value seeds both the
												// segments-cleared and rows counters in tug-of-war
												// mode.
												if (remappedNewRow && Bellalin.Common.Models.Players.History.HistoryType.InitialInfo == action.HistoryType && message.Scores == null) {
													currProfile.Stats.Set(StatType.SegmentsClearedInRound, action.AdditionalInfo1);
													currProfile.Stats.Set(StatType.RowsInRound, action.AdditionalInfo1);
												}

												OnHistoryAction(currProfile, action);
											}
										}
									}

									// Scheduling needs a player whose local controller is a
									// network controller. Otherwise no game state or setup action
									// is queued.
									if (message.GameStatePlayer == playerHistory.Player || historyStarted) {
										IPlayer player = GetPlayer(currProfile);
										if (player != null) {
											INetworkController networkController = player.LocalController as INetworkController;
											if (networkController != null) {
												if (message.GameStatePlayer == playerHistory.Player) {
													bool zeroedGameState = true;
													// An all-zero game state is treated as absent, as is
													// any state arriving before the round has actually
													// started.
													for (int i = 0; i < message.GameState.Length; i++) {
														if (message.GameState[i] != 0) {
															zeroedGameState = false;
															break;
														}
													}

													if (this.roundActuallyStarted && !zeroedGameState) {
														//Schedule the game state.  it's basically a meta MatchActionType.GameState with no additional data
														uint scheduledActionTick = ++currProfile.PlayerHistory.HistoryTick;
														MatchActionNetworkMessage gameMessage = networkMessageFactory.CreateMatchAction(HostProfile.PlayerId, PlayerId.Empty, currProfile.PlayerId, 0, scheduledActionTick, MatchActionType.GameState, message.GameState, null, roundId, 0, 0) as MatchActionNetworkMessage;
														matchActionsPending.Add(gameMessage);
														networkController.ScheduleAction(scheduledActionTick, ActionType.None, InputConstraint.NotAnimatingBoard);
													}
												}

												if (historyStarted) {
													//Schedule a message to a player to setup their match.  it's effectively a creation message, but the board normally isn't ready while the input history is.
													uint scheduledActionTick = ++currProfile.PlayerHistory.HistoryTick;
													int[] scores = null;
													// The setup action carries the same per-window score
													// slice as above, or the whole array when there is a
													// single window.
													if (message.Scores != null) {
														
														if (message.HistoryWindows.Length > 1) {
															int statsPerHistoryWindow = message.Scores.Length / message.HistoryWindows.Length;

															scores = new int[statsPerHistoryWindow];
															for (int i = 0; i < statsPerHistoryWindow; i++) {
																scores[i] = message.Scores[i + (windowIndex * statsPerHistoryWindow)];
															}
														} else {
															scores = message.Scores;
														}
													}
													MatchActionNetworkMessage setupMessage = networkMessageFactory.CreateMatchAction(HostProfile.PlayerId, PlayerId.Empty, currProfile.PlayerId, 0, scheduledActionTick, MatchActionType.ShowSimulation, null, scores, roundId, 0, 0) as MatchActionNetworkMessage;
													matchActionsPending.Add(setupMessage);
													// The controller is scheduled with a no-op action at
													// that tick, constrained to wait until the board is
													// not animating, which lets the pending setup action
													// run once the board is ready.
													networkController.ScheduleAction(scheduledActionTick, ActionType.None, InputConstraint.NotAnimatingBoard);
												}
											}
										}
									}
									
									// LastTick is updated for every window whose profile is known,
									// even when no action in it was applied.
									currProfile.LastTick = message.HistoryTick;
								}
								
								windowIndex++;
							}
							
							// The target's history tick is advanced only after all windows are
							// processed, so every window is compared against the same previous
							// tick.
							targetNetworkProfile.HistoryAckManager.HistoryTick = message.HistoryTick;
						}

						//Only the host should process Row Requests.  If the player sends row requests to the player, THE PLAYER IS MATCH HACKING.  BAD!
						if (sourceProfile.PlayerId == HostProfile.PlayerId) {
							// Each request is matched to the first local player state with the
							// same player id, and the inner loop always ends after that match.
							foreach (RowRequest request in message.RowRequests) {
								foreach (SessionPlayerState localPlayerState in this.localPlayerStates) {
									//Dunno if we have to check this profile, but it can't hurt
									if (localPlayerState.Profile != null && localPlayerState.Profile.PlayerId == request.PlayerId) {
										INetworkProfile localNetworkProfile = localPlayerState.Profile;
										
										// Row counts are kept per sending host. A different sender
										// restarts the running total at zero.
										if (localNetworkProfile.HistoryAckManager.RowsFromPlayer != sourceProfile.PlayerId) {
											localNetworkProfile.HistoryAckManager.RowsFromPlayer = sourceProfile.PlayerId;
											localNetworkProfile.HistoryAckManager.RowsTick = 0;
										}

										//Find the player, we are going to request their machine to add rows to a player's board!
										IPlayer player = GetPlayer(request.PlayerId);
										if (player == null) {
											break;
										}

										//We need to either ignore the request, or possibly queue it needs be.  we'll trim as requests come in, but we could slice it here too.
										int rowsToAdd = (int)(request.RowsToAdd - localNetworkProfile.HistoryAckManager.RowsTick);
										localNetworkProfile.HistoryAckManager.RowsTick = request.RowsToAdd;
										
										if (MatchAction != null && rowsToAdd > 0) {
											MatchActionType matchType = MatchActionType.AddRow;
											MatchAction matchAction = new MatchAction(matchType, 0, null, null, null, player, rowsToAdd, 0);
											MatchAction(this, new MatchActionEventArgs(matchAction, this.roundId));
										}
										
										break;
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Introductions from unknown senders are dropped. A message about a different player can
		/// create that player's profile when it is a child of a known parent. It then applies
		/// profile details, and on the host it may assign a free slot. Remote data is trusted only
		/// for remote profiles that were not just created here, with the host able to override the
		/// character.
		/// </summary>
		private void OnIntroductionMessage(IntroductionNetworkMessage message) {
			INetworkProfile profile = GetProfile(message.Sender) as INetworkProfile;
			bool newProfile = false;
			if (profile == null) {
				return;
			}

			if (message.Player != message.Sender) {
				profile = GetProfile(message.Player) as INetworkProfile;
				if (profile == null) {

					if (message.Player.HasParent) {
						PlayerId parentId = (message.Player).ParentPlayer;
						INetworkProfile parentProfile = GetProfile(parentId) as INetworkProfile;
						if (parentProfile != null) {
							if (IsLocalPlayerHost) {
								// The host places a newly introduced child in a free slot, copies
								// that slot's character and position onto the new profile, and
								// marks it as first playing in the next round. When no slot is
								// free, it tells the parent to remove the child.
								int slot = FindEmptySlot(true);
								if (-1 != slot) {
									profile = AddProfile(message.Player, parentProfile.MachineId, message.AdditionalData == null);
									// The network player limit is reduced only when the taken slot
									// was open, and the local limits are then refreshed.
									if (!IsPlayerSlotClosed(this.players[slot])) {
										MaxNetworkPlayers--;
									}
									UpdateNetworkMaxPlayersFromLocal(false, true);
									
									profile.CharacterIndex = this.players[slot].CharacterIndex;
									profile.Slot = this.players[slot].Slot;
									profile.FirstPlayedRoundId = roundId + 1;
									
									profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
									newProfile = true;
								} else {
									//No available slots, therefore enqueue a remove message
									NetworkMessage removeMessage = networkMessageFactory.CreateRemoveProfile(LocalProfile.PlayerId, message.Player);
									SendMessageReliable(removeMessage, parentId);
								}
							} else if (parentId == LocalProfile.PlayerId) {
								//Search if the player is trying to join locally
								Tuple<IController, IPlayerProfile, INetworkProfile> pendingPlayer = null;
								// On the parent's own machine, the introduction confirms a pending
								// local join. The pending entry is assigned only when the
								// message's slot is within the players list.
								for (int i = 0; i < pendingLocalPlayers.Count; i++) {
									if (pendingLocalPlayers[i].Two.PlayerId == message.Player) {
										pendingPlayer = pendingLocalPlayers[i];
										break;
									}
								}
								
								if (pendingPlayer != null && message.Slot >= 0 && message.Slot < this.players.Count) {
									pendingPlayer.One.IsJoining = false;
									pendingLocalPlayers.Remove(pendingPlayer);
									this.players[message.Slot].CharacterIndex = message.Character;
									AssignLocalProfileToPlayer(message.Slot, pendingPlayer.Two, pendingPlayer.One, true);
									profile = this.localPlayerStates[message.Slot].Profile;
									profile.CharacterIndex = message.Character;
									profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
								}
							} else {
								// Other clients simply create the child profile under its parent's
								// machine.
								profile = AddProfile(message.Player, parentProfile.MachineId, message.AdditionalData == null);
							}
							
							// A child's additional data is applied here with the flag set to true,
							// and again below with false, because the general update runs for
							// every resolved profile.
							if (profile != null && message.AdditionalData != null) {
								// This player only has basic profile info, stuff their additional data in here.
								this.profileFactory.UpdateProfileAdditionalData(profile, message.AdditionalData, true);
							}
						}
					}
				}
			}
			
			if (profile != null) {
				if (message.AdditionalData != null) {
					this.profileFactory.UpdateProfileAdditionalData(profile, message.AdditionalData, false);
				}
				
				// The character is captured before any update so that EnsureUniqueCharacters can
				// compare against the previous choice.
				int oldCharacter = profile.CharacterIndex;
				
				// Only the host is authority on this data 
				if (!profile.IsLocal && !newProfile) {
					
					profile.UnlockableSettings.UnlockedAvatars = message.UnlockedAvatars;
					
					// The character is taken from the message when the message assigns a slot, or
					// when this profile has no slot yet. Otherwise the slotted character is kept.
					if (message.HasSlot || (int)(MultiplayerProfileState.Slot) != ((int)profile.MultiplayerProfileState & (int)(MultiplayerProfileState.Slot))) {
						profile.CharacterIndex = message.Character;
						profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
					}

					profile.Challenges.Progress.SetExperienceAuthority(message.Experience);
					profile.Handicap = message.Handicap;
					profile.IsReady = message.IsReady;
					
					profile.SetPlatformServicesType(message.PlatformServicesType);
				} else if (message.Sender == HostProfile.PlayerId) {
					if (profile.CharacterIndex != message.Character) {
						profile.CharacterIndex = message.Character;
						profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
					}
				}
				
				// If the player has been assigned a slot, assign it here.
				if (message.HasSlot) {
					profile.Slot = message.Slot;
					profile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
					
					EnsureUniqueCharacters(profile, oldCharacter, false);
					
					// A RoundJoined of zero leaves the first played round unchanged.
					if (message.RoundJoined != 0 && profile.FirstPlayedRoundId != message.RoundJoined) {
						profile.FirstPlayedRoundId = message.RoundJoined;
					}
				}
				else if (IsLocalPlayerHost && (int)(MultiplayerProfileState.Slot) != ((int)profile.MultiplayerProfileState & (int)(MultiplayerProfileState.Slot)))
				{
					// If we're the host and a slot hasn't been assigned then find the first available slot.
					profile.Slot = FindEmptySlot(message.Player.HasParent || profile.MachineParentId != profile.PlayerId);
					if (profile.Slot != -1) {

						profile.MultiplayerProfileState |= MultiplayerProfileState.Slot;
						
						EnsureUniqueCharacters(profile, oldCharacter, false);
						
						profile.FirstPlayedRoundId = GetRoundForJoiningPlayer();
						// The shared state tick is advanced, and the state-only, slot and
						// introduction ticks all take that same new value.
						this.localStateTick++;						
						this.localStateOnlyTick = this.localStateTick;
						this.localSlotTick = this.localStateTick;
						profile.IntroductionTick = this.localStateTick;						
						
						// A top-level player joining outside the lobby resets the incrementing
						// seed of the player in its new slot.
						if (!message.Player.HasParent && !InLobby) {
							for (int i = 0; i < this.players.Count; i++) {
								if (profile.Slot == i) {
									this.players[i].RandomHelperFactory.GetIncrementingSeed(true);
								}
							}
						}
						
						this.newInputSinceLastNetworkMessage = true;
					} else {
						//No available slots, therefore remove the profile we just created and enqueue a remove message with limit
						PlayerId parentSender = message.Player;
						if (parentSender.HasParent) {
							parentSender = parentSender.ParentPlayer;
							RemoveProfile(message.Player);
						}
						
						NetworkMessage removeMessage = networkMessageFactory.CreateRemoveProfile(LocalProfile.PlayerId, message.Player);
						SendMessageReliable(removeMessage, parentSender);
						return;
					}
				}
				
				UpdatePlayersFromProfiles(false);
			}
		}

		/// <summary>
		/// Lobby and round state is accepted only from the host. In game or post game, a named
		/// winner moves the session to post game and raises GameOver. With no winner, or with no
		/// RoundChange subscriber, the session returns to the lobby and is marked as finished
		/// early. Either way, a game-stop event naming the winner is sent to the service
		/// afterwards.
		/// </summary>
		private void OnLobbyState(RoundStateNetworkMessage message)
		{
			IPlayerProfile profile = GetProfile(message.Sender);
			if (profile != null && HostProfile.PlayerId == profile.PlayerId)
			{	
				this.ActiveAvatar = message.ActiveAvatar;
				
				//host
				this.lastWinner = message.LastWinner;
				this.lastTaunt = message.Taunt;

				if (this.SessionState == SessionState.InGame || this.SessionState == SessionState.InPostGame)
				{
					bool shouldMoveToLobby = false;
                    if (message.LastWinner != PlayerId.Empty)
                    {
                        this.SessionState = SessionState.InPostGame;
					
                        this.desiredGameSessionState = SessionState.InPostGame;
                        this.desiredRoundId = null;
						this.HasGameStarted = false;
						this.roundActuallySetup = false;
                        
						// The received message is kept as the in-progress settings, so later seed
						// updates from input windows write into it.
						this.inProgressSettings = message;
					
                        UpdatePlayersFromProfiles(false);

                        //If we're still in the in game state we need to move to InPostGame, for heroes to continue the victory dance.
                        if (RoundChange != null)
                        {
							IPlayer lastPlayer = GetPlayer(message.LastWinner);
                            RoundChange(this, new RoundChangeEventArgs(RoundChangeType.GameOver, lastPlayer, message.Taunt, message.RoundId));
                        }
                        else
                        {
							shouldMoveToLobby = true;	
							this.FinishedEarly = true;
						}
					}
					else
					{
						shouldMoveToLobby = true;	
						this.FinishedEarly = true;
					}
					
					if (shouldMoveToLobby)
					{
						this.HasGameStarted = false;
						this.roundActuallySetup = false;
						this.inProgressSettings = message;

						UpdateRoundId(RoundChangeReason.GameStop, message.RoundId);

						UpdateToLobby();
					}

					NetworkMessage gameOverMessage = networkMessageFactory.CreateEventGameStop(message.LastWinner);
					this.networkTransport.SendServiceMessage(gameOverMessage);					
				}
				else if (this.SessionState == SessionState.None)
				{
					//Server started the session so we move to lobby.
					this.desiredGameSessionState = SessionState.InLobby;
					this.desiredRoundId = null;
					
					UpdatePlayersFromProfiles(false);
				}
			}
		}
		
		/// <summary>
		/// Match actions from the host are authoritative. They are applied and forwarded through
		/// the MatchAction event. On the host, a client's swap request is checked, then either
		/// broadcast and applied, or sent back with slot 0 as a denial.
		/// </summary>
		private void OnMatchActionMessage(MatchActionNetworkMessage message) {
			IPlayerProfile profile = GetProfile(message.Sender);
			
			if (profile != null && HostProfile.PlayerId == profile.PlayerId) {
				IPlayer targetPlayer = null;

				switch (message.MatchActionType) {
					// Only SwapSimulations is handled as a swap here. Other types, including
					// SwapSimulationsLeft, resolve TargetPlayer instead.
					case MatchActionType.SwapSimulations:
						if (message.TargetSlot > 0) {
							targetPlayer = SwapPlayers(message.SourcePlayer, message.TargetSlot);
						}

						// The source player's pending swap entry is cleared even when TargetSlot
						// is 0, which is how a denied requester learns it may ask again.
						Tuple<PlayerId, bool> pendingPlayerSwap = null;
						for (int i = 0; i < this.pendingSwappingPlayers.Count; i++) {
							if (this.pendingSwappingPlayers[i].One.Equals(message.SourcePlayer)) {
								pendingPlayerSwap = this.pendingSwappingPlayers[i];
								break;
							}
						}

						if (pendingPlayerSwap != null) {
							this.pendingSwappingPlayers.Remove(pendingPlayerSwap);
						}
						break;
					default:
						targetPlayer = GetPlayer(message.TargetPlayer);
						break;
				}

				// A segment whose floor is the next expected one is appended. One from a floor
				// ahead of the local list is dropped with no event. One behind appends nothing,
				// but still updates the floor and raises the event.
				if (message.MatchActionType == MatchActionType.AddPuzzleSegment && message.AdditionalInfo1 != 0 && this.SessionState == SessionState.InGame) {
					//Puzzle MatchMode Hack-Ish
					if (message.AdditionalInfo1 == (this.Settings.PuzzleSettings.PuzzleFloor + this.Settings.PuzzleSettings.AllPuzzleIds.Count)) {
						//In sync - so we add the Segment in
						this.Settings.PuzzleSettings.AllPuzzleIds.Add(message.AdditionalInfo2);
					} else if (message.AdditionalInfo1 > (this.Settings.PuzzleSettings.PuzzleFloor + this.Settings.PuzzleSettings.AllPuzzleIds.Count)) {
						//Not in sync
						return;
					}
					UpdatePuzzleFloor();
				}

				if (MatchAction != null) {
					IPlayer sourcePlayer = (message.SourcePlayer != PlayerId.Empty) ? GetPlayer(message.SourcePlayer) : null;

					// The event is raised only when at least one of the source or target resolves
					// to a player.
					if (sourcePlayer != null || targetPlayer != null) {
						MatchAction matchAction = new MatchAction(message.MatchActionType, message.Tick, message.GameState, message.Scores, sourcePlayer, targetPlayer, message.AdditionalInfo1, message.AdditionalInfo2);
						MatchAction(this, new MatchActionEventArgs(matchAction, this.roundId));
					}
				}
			} else if (profile != null && IsLocalPlayerHost) {
				//Client MatchAction's are requests currently
				if (message.MatchActionType == MatchActionType.SwapSimulations || message.MatchActionType == MatchActionType.SwapSimulationsLeft) {

					int slotPos = 0;

					// Outside the lobby the target stays 0, so every swap request is denied.
					if (InLobby) {
						slotPos = FindSwapTarget(message.SourcePlayer, message.MatchActionType == MatchActionType.SwapSimulations);
					}

					MatchActionNetworkMessage matchActionSwapMessage =
						networkMessageFactory.CreateMatchAction(HostProfile.PlayerId, message.SourcePlayer, Bellalin.Common.Models.Players.PlayerId.Empty, slotPos, message.Tick,
							MatchActionType.SwapSimulations, null, null, roundId, 0, 0) as MatchActionNetworkMessage;

					if (slotPos > 0) {
						BroadcastMessage(matchActionSwapMessage);
						
						IPlayer swappedPlayer = SwapPlayers(message.SourcePlayer, slotPos);
						if (MatchAction != null) {
							MatchAction matchAction = new MatchAction(MatchActionType.SwapSimulations, 0, null, null, GetPlayer(message.SourcePlayer), swappedPlayer, 0, 0);
							MatchAction(this, new MatchActionEventArgs(matchAction, this.roundId));
						}
					}
					//we denied the user swap request - send back the action and they should be able to reset swapping requests
					else {
						SendMessageReliable(matchActionSwapMessage, profile as INetworkProfile);
					}
				}
			}
		}

		/// <summary>
		/// Walks around the players list from the given player's index, one step right or left with
		/// wraparound, skipping slots whose displayed type is human or robot. With 4 slots and the
		/// player at index 3 moving right, it checks 0, then 1, and so on. It returns the first
		/// open index plus one. It returns 0 when the player is not found or when the walk comes
		/// back to the start.
		/// </summary>
		private int FindSwapTarget(PlayerId playerToSwap1, bool moveRight) {
			int slotPos = 0;
			int slotNum = 0;
			int ind1 = 0;

			bool found = false;
			for (; ind1 < this.players.Count; ind1++) {
				if (this.players[ind1].Profile.PlayerId == playerToSwap1) {
					found = true;
					break;
				}
			}

			if (found) {
				int direction = moveRight ? 1 : -1;
				slotNum = ind1;
				
				do {
					slotNum = (slotNum + direction + players.Count) % players.Count;
					if (slotNum == ind1) {
						return slotPos; //Stop looking.
					}
				} while (this.players[slotNum].PlayerTypeForDisplay.IsHumanOrRobot());
				
				//+1 to normalize for messages
				slotPos = slotNum + 1;
			}

			return slotPos;
		}

		/// <summary>
		/// Swaps a player with the 1-based target slot, provided the target is not human or robot
		/// by PlayerType. Both callers pass only values above zero. The closedSlots,
		/// localPlayerStates and players entries at the two indices are exchanged together, so the
		/// three lists stay aligned by slot. Slot is then rewritten on both state profiles and both
		/// player profiles. It returns the displaced player, or null when nothing was swapped.
		/// </summary>
		private IPlayer SwapPlayers(PlayerId playerId1, int targetSlotToSwap)
		{
			IPlayer player1 = GetPlayer(playerId1);
			IPlayer playerToSwap2 = (this.players.Count > (targetSlotToSwap - 1)) ? players[targetSlotToSwap - 1] : null;

			if (player1 == null || playerToSwap2 == null || playerToSwap2.PlayerType.IsHumanOrRobot())
				return null;

			int numInSlot1 = this.players.IndexOf(player1);
			int numInSlot2 = this.players.IndexOf(playerToSwap2);

			// The target slot's closed flag and state are saved first, because the next
			// assignments overwrite that index before the source index receives them.
			bool oldSlot2 = closedSlots[numInSlot2];
			SessionPlayerState temp = this.localPlayerStates[numInSlot2];

			//move the local player into the new space
			this.closedSlots[numInSlot2] = this.closedSlots[numInSlot1];
			this.localPlayerStates[numInSlot2] = this.localPlayerStates[numInSlot1];
			this.players[numInSlot2] = player1;

			//Swap the bad guy into the emptied spot
			this.closedSlots[numInSlot1] = oldSlot2;
			this.localPlayerStates[numInSlot1] = temp;
			this.players[numInSlot1] = playerToSwap2;

			if (this.localPlayerStates[numInSlot2].Profile != null) {
				this.localPlayerStates[numInSlot2].Profile.Slot = numInSlot2;
			}

			if (this.localPlayerStates[numInSlot1].Profile != null) {
				this.localPlayerStates[numInSlot1].Profile.Slot = numInSlot1;
			}

			if (player1.Profile != null) {
				player1.Profile.Slot = numInSlot2;
			}

			if (playerToSwap2.Profile != null) {
				playerToSwap2.Profile.Slot = numInSlot1;
			}

			return playerToSwap2;
		}

		#endregion
	}
}
