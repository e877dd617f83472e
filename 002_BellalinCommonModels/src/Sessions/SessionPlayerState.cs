namespace Bellalin.Common.Models.Sessions {
#if CLIENT || TOOLS || UNITY_EDITOR || UNITY_STANDALONE
	using System;
	using Bellalin.Common.Models.Boards;
	using Bellalin.Common.Models.Challenges;
	using Bellalin.Common.Models.Input;
	using Bellalin.Common.Models.Network.Messages;
	using Bellalin.Common.Models.Players;
	using Bellalin.Common.Models.Players.History;
	using Bellalin.Common.Models.Players.Profiles;
	using Bellalin.Common.Models.Settings;
	using Bellalin.Common.Models.Stats;

	/// <summary>
	/// Represents the entire local state of a player, used for all situations.
	/// </summary>
	public sealed class SessionPlayerState {

		private readonly IPlayer player;
		private INetworkProfile profile;

		private int previousCharacterIndex;
		private int previousDeathsInRound;
		private int previousExperience;
		private int previousLevel;
		private int previousHandicap;
		private int previousPosition;
		private int previousRowsInRound;
		private bool previousInMenu;
		private bool previousIsReady;
		private int roundId;

		private byte[] gameState;
		private bool gameStateToSend;
		private byte[] playerHistory;
		private CheckpointInfo pendingCheckpoint;

		public SessionPlayerState(
			IPlayer player,
			INetworkProfile profile,
			int roundId,
			int position) {
			this.player = player;
			this.roundId = roundId;

			this.playerHistory = new byte[140];

			if (profile != null && profile.IsLocal) {
				this.previousCharacterIndex = profile.CharacterIndex;
				this.previousDeathsInRound = player.Stats.Get(StatType.DeathsInRound);
				this.previousExperience = profile.Challenges.Progress.ExperienceImmediate;
				this.previousLevel = profile.Challenges.Progress.Level;
				this.previousHandicap = profile.Handicap;
				this.previousPosition = position;
				this.previousRowsInRound = player.Stats.Get(StatType.RowsInRound);
				this.previousInMenu = profile.InMenu;
				this.previousIsReady = profile.IsReady;
				this.profile = profile;
				this.profile.PlayerHistory.ClearHistory();
				this.profile.PlayerHistory.RecordEmpty();
			}
		}

		public byte[] GameStateToSend {
			get {
				this.gameStateToSend = false;
				return this.gameState;
			}
		}

		public bool IsDelayedCheckpoint { get; set; }
		public bool IsDelayedSpawning { get; set; }
		public bool IsSpawning { get; set; }
		public INetworkProfile Profile { get { return this.profile; } }
		public int RoundId {
			get {
				return this.roundId;
			}

			set {
				if (this.roundId != value) {
					if (this.profile != null) {
						this.profile.PlayerHistory.RoundId = value;
					}
					this.roundId = value;
				}
			}
		}

		public bool NeedToSendStateChanges(PuzzleSettings puzzleSettings, bool inLobby, bool inGame, out INetworkProfile profileToRemove, out bool playerTypeChanged, out bool playerRankChanged) {
			bool changed = false;
			profileToRemove = null;
			playerTypeChanged = false;
			playerRankChanged = false;

			bool hasProfile = null != this.profile;
			bool needsProfile = player.PlayerType != PlayerType.Network && player.PlayerType != PlayerType.Closed && player.PlayerType != PlayerType.None;
			if (hasProfile != needsProfile || (hasProfile && this.profile.PlayerId != this.player.Profile.PlayerId)) {
				if (this.profile != null) {
					this.profile.Dispose();
					profileToRemove = this.profile;
					playerTypeChanged = true;
					this.gameStateToSend = false;
					this.profile = null;

					IsDelayedCheckpoint = false;
					IsDelayedSpawning = false;
					IsSpawning = false;
				}

				if (needsProfile) {
					if (player.Profile != null && player.Profile.HasNetworkProfile && player.Profile is INetworkProfile) {
						this.profile = (INetworkProfile)player.Profile;
						this.profile.PlayerHistory.ClearHistory();
						this.profile.PlayerHistory.RecordEmpty();
						playerRankChanged = true;
					} else {
						this.profile = new NetworkProfile(player.Profile.PlayerId, string.Empty, player.Stats, player.Profile.EntitlementManager);
						this.profile.CharacterIndex = player.CharacterIndex;
						this.profile.MultiplayerProfileState |= MultiplayerProfileState.CharacterIndex;
						this.profile.IsReady = player.PlayerState == PlayerState.Ready;
					}

					this.previousCharacterIndex = player.CharacterIndex;
					this.previousDeathsInRound = player.Stats.Get(StatType.DeathsInRound);
					this.previousExperience = player.Profile.Challenges.Progress.ExperienceImmediate;
					this.previousLevel = player.Profile.Challenges.Progress.Level;
					this.previousHandicap = player.Profile.Handicap;
					this.previousRowsInRound = player.Stats.Get(StatType.RowsInRound);
					this.previousPosition = -1;
					this.previousInMenu = (player.Profile is INetworkProfile) ? ((INetworkProfile)player.Profile).InMenu : false;
					this.previousIsReady = this.profile.IsReady;
					playerTypeChanged = true;
				}

				changed = true;
			}

			if (this.profile != null) {
				int characterIndex = player.CharacterIndex;
				if (this.previousCharacterIndex != characterIndex) {
					this.profile.CharacterIndex = characterIndex;
					this.previousCharacterIndex = characterIndex;
					changed = true;
				}

				if (inLobby) {
					if (player.Profile.HasNetworkProfile) {
						IProgress progress = player.Profile.Challenges.Progress;

						int experience = progress.ExperienceImmediate;
						if (this.previousExperience != experience) {
							this.previousExperience = experience;
							changed = true;
						}

						int level = progress.Level;
						if (this.previousLevel != level) {
							this.previousLevel = level;
							playerRankChanged = true;
						}

					}

					int handicap = player.Profile.Handicap;
					if (this.previousHandicap != handicap) {
						this.profile.Handicap = handicap;
						this.previousHandicap = handicap;
						changed = true;
					}

					bool isReady = (player.PlayerState == PlayerState.Ready);
					if (this.previousIsReady != isReady) {
						this.profile.IsReady = isReady;
						this.previousIsReady = this.profile.IsReady;
						changed = true;
					}

					bool inMenu = (player.Profile is INetworkProfile) ? ((INetworkProfile)player.Profile).InMenu : false;

					if (this.previousInMenu != inMenu) {
						this.previousInMenu = inMenu;
						changed |= isReady;
					}
				}

				if (inGame) {
					this.RecordPendingHistory(puzzleSettings);
				}
			}

			return changed;
		}

		public void UpdateCharacter() {
			this.previousCharacterIndex = this.profile.CharacterIndex;
		}

		public bool UpdateTick(uint localTick) {
			var changed = false;

			if (null != this.profile && this.profile.PlayerHistory.IsDirty) {
				changed = true;
				this.profile.LastTick = localTick;

				this.profile.PlayerHistory.IsDirty = false;
			}

			return changed;
		}

		public bool UpdateGameState(int gameStateToUpdate) {
			if (null != this.profile &&
				((int)this.profile.MultiplayerProfileState & (int)MultiplayerProfileState.GameState) == (int)MultiplayerProfileState.GameState &&
				gameStateToUpdate == this.profile.Slot) {
				bool hasNewState;
				this.player.SerializeOutGameState(ref this.gameState, out hasNewState);
				this.gameStateToSend = (null != this.gameState) && hasNewState;
			}

			return this.gameStateToSend;
		}

		public bool UpdateSettings(ref bool closedSlot) {
			bool changed = false;
			bool isClosed = (player.PlayerType == PlayerType.Closed);

			if (closedSlot != isClosed) {
				closedSlot = isClosed;
				changed = true;
			}

			return changed;
		}

		public void UpdateIsReady() {
			bool isReady = (player.PlayerState == PlayerState.Ready);
			if (this.previousIsReady != isReady) {
				this.profile.IsReady = isReady;
				this.previousIsReady = this.profile.IsReady;
			}
		}

		/// <summary>
		/// Given a local player profile, determine the history for a remote player entity
		/// </summary>
		/// <returns>Returns the history window for the local profile (writer) with the remote profile (reader). Empty if it exists and the remote profile has read all history.</returns>
		public HistoryWindow GetHistoryWindowForProfile(INetworkProfile networkProfile, ref bool initialData) {
			if (null != this.profile) {
				IPlayerHistory thisPlayerHistory = this.profile.PlayerHistory;
				var historyAck = networkProfile.HistoryAckManager.GetHistoryAck(this.profile.PlayerId);
				bool hasData = false;
				uint currentHistoryPosition = 0;

				if (null == historyAck) {
					networkProfile.HistoryAckManager.AddPlayer(this.profile.PlayerId);
					hasData = true;
					historyAck = networkProfile.HistoryAckManager.GetHistoryAck(this.profile.PlayerId);
					historyAck.HistoryPosition = thisPlayerHistory.LastResetPosition;
					currentHistoryPosition = historyAck.HistoryPosition;
					initialData = true;
				} else {
					if (thisPlayerHistory.HistoryDataUsed > 0) {
						if (historyAck.HistoryPosition < thisPlayerHistory.HistoryDataUsed ||
							 thisPlayerHistory.HistoryData[historyAck.HistoryPosition] != historyAck.HistoryEntry) {

							hasData = true;
							initialData = initialData || (historyAck.HistoryPosition == thisPlayerHistory.LastResetPosition && historyAck.HistoryEntry == (byte)HistoryType.None);
							currentHistoryPosition = historyAck.HistoryPosition;
							if (currentHistoryPosition < thisPlayerHistory.HistoryDataUsed && thisPlayerHistory.HistoryData[currentHistoryPosition] == historyAck.HistoryEntry) {
								++currentHistoryPosition;
								hasData = (currentHistoryPosition != thisPlayerHistory.HistoryDataUsed || !historyAck.HistorySeen);
							}
						}
					} else {
						hasData = false;
					}
				}

				if (hasData) {
					return new HistoryWindow(this.profile.PlayerId, currentHistoryPosition, thisPlayerHistory.HistoryDataUsed - currentHistoryPosition, thisPlayerHistory.HistoryData);
				} else { 
					return default(HistoryWindow);
				}
			}

			return default(HistoryWindow);
		}

		public void SetCheckpoint() {
			this.profile.PlayerHistory.RecordCheckpoint(this.previousPosition, this.pendingCheckpoint);
		}

		public void SetCheckpointInfo(bool useCheckpointInfo, bool isPatternVirtual, byte firstPatternSlot, byte secondPatternSlot, int randomSeed) {
			this.pendingCheckpoint.CheckpointType = useCheckpointInfo ? CheckpointType.Pattern : CheckpointType.Normal;
			this.pendingCheckpoint.IsPatternVirtual = isPatternVirtual;
			this.pendingCheckpoint.FirstPatternSlot = firstPatternSlot;
			this.pendingCheckpoint.SecondPatternSlot = secondPatternSlot;
			this.pendingCheckpoint.RandomSeed = randomSeed;
		}

		public void SetPosition(int newPosition) {
			if (null != this.profile) {
				this.previousPosition = newPosition;
			}
		}

		public void RecordPendingHistory(PuzzleSettings puzzleSettings) {
			var deathsInRow = player.Stats.Get(StatType.DeathsInRound);


			if (previousDeathsInRound != deathsInRow) {
				if (deathsInRow != 0) {
					var highestDeathScore = player.Stats.Get(StatType.ScoreGreaterThanLowestScore);
					this.profile.PlayerHistory.RecordDefeat(highestDeathScore);
				}

				previousDeathsInRound = deathsInRow;
			}

			int newRows = player.Stats.Get(StatType.RowsInRound);
			if (previousRowsInRound != newRows) {
				if (newRows != 0) {
					var diff = System.Math.Max(0, newRows - previousRowsInRound);
					if (puzzleSettings == null) {
						this.profile.PlayerHistory.RecordAddRows((uint)diff);
					} else {
						for (int i = 0; i < diff; ++i) {
							this.profile.PlayerHistory.RecordAddPuzzleSegment(i + previousRowsInRound + 2, puzzleSettings);
						}
					}
				}

				previousRowsInRound = newRows;
			}
		}

		public void ResetGameState() {
			if (null != this.profile) {
				previousDeathsInRound = player.Stats.Get(StatType.DeathsInRound);
				previousRowsInRound = player.Stats.Get(StatType.RowsInRound);
			}
		}

		public void InjectInitialPuzzleSegments() {
			// If we are already in the game and we need to inject, with puzzle history we need to
			//	inject available puzzle segments, but not into the forward looking puzzle
			if (null != this.profile && previousRowsInRound > 0) {
				this.profile.PlayerHistory.RecordInitialInfo(previousRowsInRound);
			}
		}

		public void OnLocalPlayerActionTaken(int oldPosition, int newPosition, ActionType actionsHandled) {
			if (null != this.profile) {
				ActionType actions = actionsHandled;
				if (!IsSpawning) {
					previousPosition = newPosition;

					if (actions == ActionType.Fire || actions == (ActionType.Fire | ActionType.FireAndMiss) || actions == (ActionType.Fire | ActionType.FireAndWhiff)) {
						actions = (ActionType)((ulong)(0x00010000 << newPosition) | (ulong)actions);
					} else if (oldPosition != newPosition) {
						actions = (ActionType)((ulong)(0x00010000 << newPosition));
					} else if (actions != ActionType.ResetPuzzle) {
						actions = ActionType.None;
					}
				} else {
					actions = ActionType.None;
				}

				if (actions != ActionType.None) {
					this.profile.PlayerHistory.RecordAction(actions);
				}
			}
		}
	}
#endif // CLIENT || TOOLS || UNITY_EDITOR || UNITY_STANDALONE
}
