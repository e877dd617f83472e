/*
 * Runs one networked game session. It manages the players, the connection state and round flow,
 * and it relays match actions between the local game and the network transport. The constructor
 * wires in every service and subscribes to incoming transport messages. It then sends a join
 * request when it is given a valid session id, and a create request otherwise. Host-only
 * operations check IsLocalPlayerHost and do nothing on other machines. The players list, the
 * pending-player lists and the tick and round counters are shared across all members of this
 * partial class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Bellalin.Common.Models.Utilities;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Matches.Targeters;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Players.History;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models;

namespace Bellalin.Common.Models.Sessions
{
	public partial class NetworkSession : ISession, IDisposable
	{
		/// <summary>
		/// Builds every collection and buffer first, then registers for incoming messages, and only
		/// then sends the connect request. Only the primary profile's id and challenge level go
		/// into that request.
		/// </summary>
		public NetworkSession (SessionId sessionId, SessionPrivacy sessionPrivacy, ISettings settings, IController hostController, IInputManager inputManager, INotificationFactory notificationFactory, INotificationManager notificationManager, IPlatformOverlay platformOverlay, IPlayerFactory playerFactory, IPlayerProfileFactory profileFactory, IMicrophone microphone, INetworkConnectionManager connectionManager, INetworkMessageFactory networkMessageFactory, INetworkTransport networkTransport, IPictureFactory pictureFactory, IPuzzleModeFactory puzzleModeFactory, IVoiceChannelFactory voiceChannelFactory, EntitlementManager entitlementManager)
		{
			// Sized to the largest compressed voice packet the audio settings allow.
			compressedVoiceData = new byte[settings.AudioSettings.MaxCompressedDataSize];
			this.connectionManager = connectionManager;
			this.hostController = hostController;
			this.inputManager = inputManager;
			// Starts as Empty even when joining; the sessionId argument is used only to choose the
			// join message below.
			SessionId = SessionId.Empty;
			localPlayerStates = new List<SessionPlayerState> ();
			matchActionsPending = new List<MatchActionNetworkMessage> ();
			MaxPlayers = settings.MatchPlayerSettings.MaxPlayers;
			this.microphone = microphone;
			this.networkMessageFactory = networkMessageFactory;
			networkSimulationTargeter = new NetworkSimulationTargeter ();
			networkSimulationTargeter.SimulationTargeter = SimulationTargeterFactory.GetSimulationTargeter (settings);
			this.networkTransport = networkTransport;
			// Attached before the connect request is sent, so the reply to that request can reach
			// OnMessageReceived.
			this.networkTransport.MessageReceived += OnMessageReceived;
			this.notificationFactory = notificationFactory;
			this.notificationManager = notificationManager;
			supportsLocalPlayers = settings.GameServiceSettings.LocalMultiplayerAvailable;
			pendingLocalPlayers = new List<Utilities.Tuple<IController, IPlayerProfile, INetworkProfile>> ();
			pendingSignInPlayers = new List<IController> ();
			pendingSwappingPlayers = new List<Utilities.Tuple<PlayerId, bool>> ();
			this.pictureFactory = pictureFactory;
			this.platformOverlay = platformOverlay;
			players = new List<Players.IPlayer> ();
			profiles = new List<INetworkProfile> ();
			// The watcher gets the same players list instance. Its flag is true only when
			// join-in-progress is supported for the primary profile and local multiplayer is
			// available.
			playerControllerHintWatcher = new PlayerControllerHintWatcher (inputManager, players, settings.MatchPlayerSettings.JoinInProgressSupported (profileFactory.ProfileManager.PrimaryProfile) && supportsLocalPlayers);
			this.playerFactory = playerFactory;
			this.profileFactory = profileFactory;
			this.puzzleModeFactory = puzzleModeFactory;
			randomHelper = new RandomHelper ();
			reusableHistoryAcks = new List<HistoryAck> ();
			reusableHistoryWindows = new List<HistoryWindow> ();
			reusableProfiles = new List<INetworkProfile> ();
			reusableRowRequests = new List<RowRequest> ();
			reusableStateMessages = new List<NetworkMessage> ();
			this.sessionPrivacy = sessionPrivacy;
			sessionState = SessionState.None;
			Settings = settings;
			settingsWatcher = new SettingsWatcher (settings);
			treatBotSlotsAsClosed = false;
			// Sample rate times two bytes, computed as uint; for example, 16000 gives a 32000-byte
			// buffer.
			uncompressedVoiceData = new byte[settings.AudioSettings.VoiceSampleRate * 2u];
			// Preallocated to MaxUnsolicitedMessageCount so the list does not grow while it fills
			// up to that count.
			unsolicitedMessages = new List<NetworkMessage> (MaxUnsolicitedMessageCount);
			this.voiceChannelFactory = voiceChannelFactory;
			this.entitlementManager = entitlementManager;

			IPlayerProfile primaryProfile = profileFactory.ProfileManager.PrimaryProfile;
			PlayerId[] playerIds = new PlayerId[] { primaryProfile.PlayerId };
			int[] ranks = new int[] { primaryProfile.Challenges.Progress.Level };
			NetworkMessage message;
			// Creating a session sends the initial settings. treatBotSlotsAsClosed is still false
			// at this point, and the final argument is passed as false.
			if (sessionId.IsValid ()) {
				message = this.networkMessageFactory.CreateNetworkJoinSession (sessionId, playerIds, ranks);
			} else {
				message = this.networkMessageFactory.CreateNetworkCreateSession (playerIds, ranks, new NetworkSessionSettings (MaxPlayers, Settings.MatchModeSettings.ModeType, sessionPrivacy, treatBotSlotsAsClosed, MatchmakingVersion, false));
			}
			// Records that a connection attempt is under way for the primary player before the
			// request goes out.
			connectSessionInProgress = true;
			connectPlayerInProgress = primaryProfile.PlayerId;
			this.networkTransport.SendServiceMessage (message);
		}
		
		/// <summary>
		/// The finalizer releases only native resources, because managed objects may already have
		/// been finalized.
		/// </summary>
		~NetworkSession ()
		{
			CleanUpNativeResources ();
		}
		
		/// <summary>
		/// Releases both kinds of resources, then suppresses finalization so native cleanup does
		/// not run a second time from the finalizer.
		/// </summary>
		public void Dispose ()
		{
			CleanUpManagedResources ();
			CleanUpNativeResources ();
			GC.SuppressFinalize (this);
		}
		
		public int CurrentRound
		{
			get { return roundId; }
		}
		
		public int HandicapFloor { get; private set; }
		
		public bool HasGameStarted { get; private set; }
		
		public IPlayer Host
		{
			get { return hostPlayer; }
			// The setter reads the current host's profile, so a host must already be set.
			// Assigning the same player id does nothing. Otherwise it delegates to
			// UpdateNetworkHost and OnNetworkHostUpdated and does not write hostPlayer itself.
			set {
				if (hostPlayer.Profile.PlayerId != value.Profile.PlayerId) {
					PlayerId newHostId = value.Profile.PlayerId;
					UpdateNetworkHost (newHostId);
					OnNetworkHostUpdated (newHostId);
				}
			}
		}
		
		public IPlayer LastWinner
		{
			// Returns null while no winner is recorded (lastWinner is Empty); otherwise it looks
			// the player up by id.
			get {
				IPlayer winner = null;
				if (lastWinner != PlayerId.Empty) {
					winner = GetPlayer (lastWinner);
				}
				return winner;
			}
		}
		
		public bool InLobby
		{
			// None and InPostGame count as lobby too, so lobby-only actions such as swapping
			// simulations are allowed before connecting and after a game.
			get { return SessionState == SessionState.None || SessionState == SessionState.InLobby || SessionState == SessionState.InPostGame; }
		}
		
		public bool InMenu
		{
			// Returns false when there is no local profile yet; the setter has no such check.
			get {
				if (LocalProfile == null) {
					return false;
				}
				return LocalProfile.InMenu;
			}
			set { LocalProfile.InMenu = value; }
		}
		
		public bool IsLocal
		{
			get { return false; }
		}
		
		public SessionPrivacy SessionPrivacy
		{
			get { return sessionPrivacy; }
			// Ignored unless the value changes and this machine hosts. A change pushes the new
			// session settings and then refreshes open states.
			set {
				if (sessionPrivacy != value && IsLocalPlayerHost) {
					sessionPrivacy = value;
					UpdateNetworkSessionSettingsFromLocal ();
					UpdateOpenStates ();
				}
			}
		}
		
		public SessionState SessionState
		{
			get { return sessionState; }
			private set {
				// The event fires only on a real change, so assigning the current state raises
				// nothing.
				if (sessionState != value) {
					sessionState = value;
					if (SessionStateChanged != null) {
						SessionStateChanged (this, EventArgs.Empty);
					}
				}
			}
		}
		
		public int ErrorCode { get; private set; }
		
		public string ErrorMessage { get; set; }
		
		public bool FinishedEarly { get; private set; }
		
		public bool ShouldPromptBeforeLeaving
		{
			// Stops at the first player of type Network.
			get {
				for (int i = 0; i < players.Count; i++) {
					if (players[i].PlayerType == PlayerType.Network) {
						return true;
					}
				}
				return false;
			}
		}
		
		public bool ShowStatsPostGame { get; private set; }
		
		public bool TreatBotSlotsAsClosed
		{
			get { return treatBotSlotsAsClosed; }
			// Host-only. It recalculates MaxNetworkPlayers without sending the member-change
			// message, then pushes session settings and refreshes open states.
			set {
				if (treatBotSlotsAsClosed != value && IsLocalPlayerHost) {
					treatBotSlotsAsClosed = value;
					UpdateNetworkMaxPlayersFromLocal (true, false);
					UpdateNetworkSessionSettingsFromLocal ();
					UpdateOpenStates ();
				}
			}
		}
		
		public List<IPlayer> Players
		{
			get { return players; }
		}
		
		public ISimulationTargeter SimulationTargeter
		{
			get { return networkSimulationTargeter; }
		}
		
		public int MaxNetworkPlayers { get; private set; }
		
		public int MaxPlayers { get; private set; }
		
		public int NumberOfNetworkPlayers
		{
			get {
				int count = 0;
				for (int i = 0; i < players.Count; i++) {
					// Counts by the profile's PlayerId type, not by the player's PlayerType as
					// ShouldPromptBeforeLeaving does.
					if (players[i].Profile.PlayerId.PlayerType == PlayerType.Network) {
						count++;
					}
				}
				return count;
			}
		}
		
		public int NumberOfRankedPlayers
		{
			get {
				int count = 0;
				for (int i = 0; i < players.Count; i++) {
					if (players[i].Profile.HasNetworkProfile) {
						count++;
					}
				}
				return count;
			}
		}
		
		public int NumberOfOpenSlots
		{
			get {
				int networkPlayers = NumberOfNetworkPlayers;
				// Not clamped: the result is below zero when network players outnumber
				// MaxNetworkPlayers.
				return MaxNetworkPlayers - networkPlayers;
			}
		}
		
		public bool IsLocalPlayerHost
		{
			// False while no host profile is known, such as before the session connects.
			get { return HostProfile != null && HostProfile.IsLocal; }
		}
		
		public bool IsSessionConnected
		{
			get { return SessionState == SessionState.InGame || SessionState == SessionState.InLobby || SessionState == SessionState.InPostGame; }
		}
		
		public SessionId SessionId { get; private set; }
		
		public bool AllPlayersReady
		{
			get {
				int playerCount = 0;
				// The readiness flag counts only when the player count lies within the configured
				// minimum and maximum. For example, with MinPlayers 2 a single ready player gives
				// false.
				bool ready = AreAllPlayersReady (out playerCount);
				if (playerCount >= Settings.MatchPlayerSettings.MinPlayers && playerCount <= Settings.MatchPlayerSettings.MaxPlayers) {
					return ready;
				}
				return false;
			}
		}
		
		public AvatarType? ActiveAvatar { get; private set; }
		
		protected INetworkProfile HostProfile { get; set; }
		
		protected PlayerId HostProfileDesired { get; set; }
		
		protected INetworkProfile LocalProfile { get; set; }
		
		protected ISettings Settings { get; private set; }
		
		/// <summary>
		/// Returns the root mean square of the ranks, rounded up. For example, ranks {3, 4} give (9
		/// + 16) / 2 = 12.5, whose square root is about 3.54, so the result is 4. Empty input or
		/// all-zero ranks return 1.
		/// </summary>
		public static int CalculateAverageRank (PlayerId[] players, int[] ranks)
		{
			int sumOfSquares = 0;
			for (int i = 0; i < ranks.Length; i++) {
				sumOfSquares += ranks[i] * ranks[i];
			}
			if (sumOfSquares <= 0 || ranks.Length <= 0) {
				return 1;
			}
			return (int)Math.Ceiling (Math.Sqrt ((float)sumOfSquares / ranks.Length));
		}
		
		/// <summary>
		/// Accepts only real local controllers, and only when local multiplayer is supported. It
		/// returns false if the controller already drives a local player, no empty slot exists, or
		/// the controller is already pending. With multiple profiles it starts an asynchronous
		/// sign-in and returns false; the result arrives through OnGuestSignInComplete.
		/// </summary>
		public bool AddLocalPlayer (IController controller)
		{
			if (controller.Id != ControllerId.Network && controller.Id != ControllerId.None && supportsLocalPlayers) {
				IPlayer existingPlayer = null;
				for (int i = 0; i < Players.Count; i++) {
					if (Players[i].LocalController.Equals (controller)) {
						existingPlayer = Players[i];
						break;
					}
				}
				if (existingPlayer == null || existingPlayer.PlayerType != PlayerType.Local) {
					int slot = FindEmptySlot (true);
					if (slot == -1) {
						return false;
					}
					bool alreadyPending = false;
					// Both pending lists are checked, so a controller waiting for sign-in or for
					// confirmation is not queued twice.
					for (int i = 0; i < pendingSignInPlayers.Count; i++) {
						if (pendingSignInPlayers[i].Equals (controller)) {
							alreadyPending = true;
							break;
						}
					}
					for (int i = 0; !alreadyPending && i < pendingLocalPlayers.Count; i++) {
						if (pendingLocalPlayers[i].One.Equals (controller)) {
							alreadyPending = true;
							break;
						}
					}
					if (!alreadyPending) {
						if (Settings.GameServiceSettings.MultipleProfilesAvailable) {
							pendingSignInPlayers.Add (controller);
							controller.IsJoining = true;
							platformOverlay.ShowSignInUX (controller, profileFactory.ProfileManager.PrimaryProfile, true, OnGuestSignInComplete);
						} else {
							IPlayerProfile guestProfile = profileFactory.CreateProfile (PlayerType.Local);
							guestProfile.UpdateName (LocalProfile.Name);
							// Offset by the number of guests still pending so each gets a distinct
							// id. For example, a next id of 1 with two pending guests gives 3.
							guestProfile.GuestId = GetNextGuestId (LocalProfile.PlayerId) + (uint)pendingLocalPlayers.Count;
							return AddLocalPlayerProfile (controller, guestProfile);
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Host-only. With calculate set, it subtracts closed slots from MaxPlayers, floored at
		/// zero; for example, 4 players with 1 closed slot gives 3. An unchanged value returns
		/// early, so no message is sent even when fireMessage is true.
		/// </summary>
		public void UpdateNetworkMaxPlayersFromLocal (bool calculate, bool fireMessage)
		{
			if (!IsLocalPlayerHost) {
				return;
			}
			if (calculate) {
				int closedSlotCount = 0;
				foreach (IPlayer player in players) {
					if (IsPlayerSlotClosed (player)) {
						closedSlotCount++;
					}
				}
				int maxNetworkPlayers = Math.Max (0, MaxPlayers - closedSlotCount);
				if (maxNetworkPlayers == MaxNetworkPlayers) {
					return;
				}
				MaxNetworkPlayers = maxNetworkPlayers;
			}
			if (fireMessage) {
				NetworkMessage message = networkMessageFactory.CreateNetworkSessionMemberChange (MaxNetworkPlayers);
				networkTransport.SendServiceMessage (message);
			}
		}
		
		/// <summary>
		/// Applies, in list order, every queued action for playerId whose tick is at or before the
		/// given tick.
		/// </summary>
		public void AdvanceTick (uint tick, PlayerId playerId)
		{
			int index = 0;
			while (index < matchActionsPending.Count) {
				MatchActionNetworkMessage message = matchActionsPending[index];
				if (message.Tick <= tick && message.TargetPlayer == playerId) {
					OnMatchActionMessage (message);
					// The index advances only when nothing is removed, so the element that shifts
					// into this position is not skipped.
					matchActionsPending.RemoveAt (index);
				} else {
					index++;
				}
			}
		}
		
		/// <summary>
		/// Host-only, and only during a game. Other calls are dropped.
		/// </summary>
		public void EnqueueMatchAction (MatchAction matchAction)
		{
			if (IsLocalPlayerHost && SessionState == SessionState.InGame) {
				int additionalInfo1 = matchAction.AdditionalInfo1;
				int additionalInfo2 = matchAction.AdditionalInfo2;
				if (matchAction.MatchActionType == MatchActionType.AddPuzzleSegment) {
					// The target row is two above the rows already built this round. When it
					// equals the floor plus the number of known puzzle ids, a new segment is
					// generated. Otherwise an existing id is reused. For example, with floor 5 and
					// 3 ids, 6 rows give row 8, which generates a segment; 4 rows give row 6,
					// which reuses the id at index 1.
					int row = matchAction.TargetPlayer.Stats.Get (StatType.RowsInRound) + 2;
					additionalInfo1 = row;
					if (row == Settings.PuzzleSettings.PuzzleFloor + Settings.PuzzleSettings.AllPuzzleIds.Count) {
						additionalInfo2 = AddPuzzleSegment ();
					} else {
						additionalInfo2 = Settings.PuzzleSettings.AllPuzzleIds[row - Settings.PuzzleSettings.PuzzleFloor];
					}
					UpdatePuzzleFloor ();
				}
				NetworkMessage message = networkMessageFactory.CreateMatchAction (LocalProfile.PlayerId, matchAction.SourcePlayer.Profile.PlayerId, matchAction.TargetPlayer.Profile.PlayerId, 0, matchAction.Tick, matchAction.MatchActionType, null, null, roundId, additionalInfo1, additionalInfo2);
				if (matchAction.TargetPlayer.PlayerType == PlayerType.Network) {
					// Rows added to a network target are not sent here. They accumulate on the
					// target's HistoryAckManager instead.
					if (matchAction.MatchActionType == MatchActionType.AddRow) {
						((INetworkProfile)matchAction.TargetPlayer.Profile).HistoryAckManager.RowsToAdd += (uint)matchAction.AdditionalInfo1;
						return;
					}
					// Other actions for a network target go reliably to the machine that owns that
					// player, identified by MachineParentId.
					PlayerId machineParentId = ((INetworkProfile)matchAction.TargetPlayer.Profile).MachineParentId;
					SendMessageReliable (message, machineParentId);
					return;
				}
				// Local targets apply the action immediately through the same handler used for
				// received messages.
				OnMatchActionMessage (message as MatchActionNetworkMessage);
			}
		}
		
		public void LocalRoundSetup ()
		{
			// Skipped while join-in-progress state is still waiting to be applied.
			// LocalRoundStarted clears that state and then calls this method again.
			if (inProgressSettings == null) {
				roundActuallySetup = true;
				foreach (IPlayer player in Players) {
					if (player.PlayerType == PlayerType.Network) {
						// Assumes every network player's controller implements INetworkController.
						INetworkController networkController = player.LocalController as INetworkController;
						networkController.PauseInput = false;
					}
				}
			}
		}
		
		public void LocalRoundStarted ()
		{
			Settings.RoundSettings.ElapsedTime = 0f;
			HasGameStarted = true;
			ShowStatsPostGame = true;
			roundActuallyStarted = true;
			// Join-in-progress data is applied in this order: scores, round settings, then stats.
			// It must be cleared before LocalRoundSetup, or that call would return without
			// unpausing input.
			if (inProgressSettings != null) {
				ApplyRemoteStats (inProgressSettings.Scores, true);
				if (inProgressSettings.RoundSettings != null) {
					Settings.RoundSettings = inProgressSettings.RoundSettings;
				}
				UpdateLocalStatsForJoinInProgress (false);
				inProgressSettings = null;
				LocalRoundSetup ();
			}
		}
		
		public void LocalRoundEnded (IPlayer winner, byte taunt, bool gameTimeEnded)
		{
			if (IsLocalPlayerHost) {
				// A pending delayed round change means a round end is already being processed, so
				// a second call throws.
				if (delayedRoundChangeGameTimeEnded.HasValue) {
					throw new InvalidOperationException ("Should not be stopping the local round twice");
				}
				// When game time ends and a listener exists, only GameOver is raised and the
				// winner is not recorded. With no listener it falls through to a normal round end.
				if (gameTimeEnded && RoundChange != null) {
					RoundChange (this, new RoundChangeEventArgs (RoundChangeType.GameOver, winner, taunt, roundId));
					return;
				}
				UpdateWinner (winner);
				lastTaunt = taunt;
				UpdateRoundAndBroadcast (gameTimeEnded);
			}
		}
		
		public void LocalGameEnded (IPlayer winner)
		{
			// Only a host that is not already in post-game broadcasts the end. In every other
			// case, any stored join-in-progress scores are applied and then discarded.
			if (IsLocalPlayerHost && SessionState != SessionState.InPostGame) {
				if (delayedRoundChangeGameTimeEnded.HasValue) {
					throw new InvalidOperationException ("Should not be stopping the local round twice");
				}
				UpdateWinner (winner);
				lastTaunt = 0;
				UpdateRoundAndBroadcast (true);
				return;
			}
			if (inProgressSettings != null) {
				ApplyRemoteStats (inProgressSettings.Scores, false);
				inProgressSettings = null;
			}
		}
		
		public void MoveSimulation (IPlayer player, bool moveRight)
		{
			if (IsLocalPlayerHost) {
				IPlayer swappedPlayer = null;
				int swapTarget = 0;
				// A swap target is looked for only in the lobby. A result of zero or below means
				// no swap, and the MatchAction event is still raised with a null swapped player.
				if (InLobby) {
					swapTarget = FindSwapTarget (player.Profile.PlayerId, moveRight);
				}
				if (swapTarget > 0) {
					NetworkMessage message = networkMessageFactory.CreateMatchAction (HostProfile.PlayerId, player.Profile.PlayerId, PlayerId.Empty, swapTarget, 0u, MatchActionType.SwapSimulations, null, null, roundId, 0, 0);
					BroadcastMessage (message);
					swappedPlayer = SwapPlayers (player.Profile.PlayerId, swapTarget);
				}
				if (MatchAction != null) {
					MatchAction swapAction = new MatchAction (MatchActionType.SwapSimulations, 0u, null, null, player, swappedPlayer, 0, 0);
					MatchAction (this, new MatchActionEventArgs (swapAction, roundId));
				}
			} else {
				// Non-hosts record the request and ask the host, encoding the direction in the
				// action type.
				pendingSwappingPlayers.Add (new Utilities.Tuple<PlayerId, bool> (player.Profile.PlayerId, moveRight));
				NetworkMessage request = networkMessageFactory.CreateMatchAction (LocalProfile.PlayerId, player.Profile.PlayerId, PlayerId.Empty, 0, 0u, moveRight ? MatchActionType.SwapSimulations : MatchActionType.SwapSimulationsLeft, null, null, roundId, 0, 0);
				SendMessageReliable (request, HostProfile);
			}
		}
		
		public void OnActionStarted (IPlayer player)
		{
			// Records pending history only for the matching local player. Puzzle settings are
			// passed only when the row-addition style is TugOfWar.
			inActionPlayer = player;
			foreach (SessionPlayerState playerState in localPlayerStates) {
				INetworkProfile profile = playerState.Profile;
				if (profile != null && profile.PlayerId == player.Profile.PlayerId) {
					PuzzleSettings puzzleSettings = Settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.TugOfWar ? Settings.PuzzleSettings : null;
					playerState.RecordPendingHistory (puzzleSettings);
					break;
				}
			}
		}
		
		public event EventHandler<MatchActionEventArgs> MatchAction;
		public event EventHandler<RoundChangeEventArgs> RoundChange;
		public event EventHandler<EventArgs> SessionStateChanged;
		
		private int joinInProgressPuzzlePosition;
		/// <summary>
		/// Round state received for join-in-progress. It is held until the local round starts or
		/// the game ends, and then applied and cleared.
		/// </summary>
		private RoundStateNetworkMessage inProgressSettings;
		private bool treatBotSlotsAsClosed;
		private string version;
		private byte[] compressedVoiceData;
		private byte[] uncompressedVoiceData;
		private float elapsedTime;
		private float lastNetworkTime;
		private float lastGameStateTime;
		private float lastVoiceTime;
		private int lastGameStatePlayer;
		private bool newInputSinceLastNetworkMessage;
		private IPlayer inActionPlayer;
		/// <summary>
		/// Has a value while a round change is deferred. LocalRoundEnded and LocalGameEnded throw
		/// if it is set.
		/// </summary>
		private bool? delayedRoundChangeGameTimeEnded;
		private bool roundActuallySetup;
		private bool roundActuallyStarted;
		/// <summary>
		/// Together with connectPlayerInProgress, marks the connect request sent by the constructor
		/// for the primary player.
		/// </summary>
		private bool connectSessionInProgress;
		private PlayerId connectPlayerInProgress;
		/// <summary>
		/// Local players awaiting confirmation. Each entry holds a controller, a profile and a
		/// network profile, and the count offsets new guest ids.
		/// </summary>
		private readonly List<Utilities.Tuple<IController, IPlayerProfile, INetworkProfile>> pendingLocalPlayers;
		/// <summary>
		/// Controllers whose platform sign-in has started but not finished.
		/// </summary>
		private readonly List<IController> pendingSignInPlayers;
		/// <summary>
		/// Swap requests sent to the host, stored as player id and direction, where true means
		/// right.
		/// </summary>
		private readonly List<Utilities.Tuple<PlayerId, bool>> pendingSwappingPlayers;
		private readonly IInputManager inputManager;
		private readonly IMicrophone microphone;
		private readonly IPlatformOverlay platformOverlay;
		private readonly IPlayerFactory playerFactory;
		private readonly IPlayerProfileFactory profileFactory;
		private readonly PlayerControllerHintWatcher playerControllerHintWatcher;
		private readonly IPuzzleModeFactory puzzleModeFactory;
		private readonly RandomHelper randomHelper;
		private readonly SettingsWatcher settingsWatcher;
		private readonly INetworkConnectionManager connectionManager;
		private readonly INetworkMessageFactory networkMessageFactory;
		private readonly NetworkSimulationTargeter networkSimulationTargeter;
		private readonly INetworkTransport networkTransport;
		private readonly INotificationFactory notificationFactory;
		private readonly INotificationManager notificationManager;
		private readonly IPictureFactory pictureFactory;
		private readonly IVoiceChannelFactory voiceChannelFactory;
		private List<SessionPlayerState> localPlayerStates;
		/// <summary>
		/// Received match actions waiting for their tick, drained by AdvanceTick.
		/// </summary>
		private List<MatchActionNetworkMessage> matchActionsPending;
		/// <summary>
		/// Also held by the controller hint watcher, so that watcher sees every change made here.
		/// </summary>
		private readonly List<Players.IPlayer> players;
		private readonly List<INetworkProfile> profiles;
		private SessionPrivacy sessionPrivacy;
		private SessionState sessionState;
		private List<NetworkMessage> unsolicitedMessages;
		private bool[] closedSlots;
		private IController hostController;
		private IPlayer hostPlayer;
		/// <summary>
		/// Current round number, sent with every match action and event.
		/// </summary>
		private int roundId;
		private int gameStartRoundId;
		private uint dirtyTick;
		private uint localTick;
		private uint localRoundTick;
		private uint localSettingsTick;
		private uint localSlotTick;
		private uint localStateOnlyTick;
		private uint localStateTick;
		private PlayerId lastWinner;
		private byte lastTaunt;
		private SessionState? desiredGameSessionState;
		private int? desiredRoundId;
		/// <summary>
		/// Reusable lists allocated once in the constructor.
		/// </summary>
		private List<HistoryAck> reusableHistoryAcks;
		private List<HistoryWindow> reusableHistoryWindows;
		private List<NetworkMessage> reusableStateMessages;
		private List<RowRequest> reusableRowRequests;
		private List<INetworkProfile> reusableProfiles;
		private bool hasSessionConnectedMessage;
		private EntitlementManager entitlementManager;
		private bool supportsLocalPlayers;
		private bool localPlayerSeen;
		private bool ranksChanged;
		private float connectingTime;
	}
}
