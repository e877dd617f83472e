using System;

using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// One seat of a session. A human seat (local or network) plays with the profile it was given;
	/// robot and empty seats get a profile of their own type (its id tells other machines what the
	/// seat is), which keeps the seat's character. The brain is rebuilt whenever the seat changes
	/// type.
	/// </summary>
	public sealed class Player : IPlayer
	{
		private readonly Func<IPlayer, IPlayerBrain> createBrain;
		private readonly Func<PlayerType, IPlayerProfile> createSeatProfile;
		private IPlayerProfile seatProfile;
		private bool isRumblePaused;

		public Player(IPlayerProfile profile, PlayerType playerType, IController controller, Func<IPlayer, IPlayerBrain> createBrain, Func<PlayerType, IPlayerProfile> createSeatProfile)
		{
			this.createBrain = createBrain;
			this.createSeatProfile = createSeatProfile;
			RandomHelperFactory = new RandomHelperFactory();
			LocalController = controller ?? NullController.Instance;
			PlayerState = PlayerState.Waiting;
			GamePerformance = new GamePerformance(false);
			SetType(playerType, profile);
		}

		public IPlayerProfile Profile { get; private set; }
		public PlayerType PlayerType { get; private set; }
		public PlayerState PlayerState { get; private set; }
		public IController LocalController { get; private set; }
		public IPlayerBrain Brain { get; private set; }
		public ISimulation Simulation { get; private set; }
		public GamePerformance GamePerformance { get; private set; }
		public IRandomHelperFactory RandomHelperFactory { get; private set; }
		public IAvatarSelector AvatarSelector { get; set; }
		public int Slot { get; set; }
		public bool HasShownOutOfGames { get; set; }
		public OpenState OpenState { get; set; }

		public string Name
		{
			get { return Profile.Name; }
		}

		public bool HasShownMatchExactlyThreeNote
		{
			get { return Profile.HasShownMatchExactlyThreeNote; }
		}

		public IStatTracker Stats
		{
			get { return Profile.Stats; }
		}

		public IChallengeMaker Challenges
		{
			get { return Profile.Challenges; }
		}

		/// <summary>
		/// A network seat shows as what it is on its own machine: a remote robot's profile id
		/// carries its robot type.
		/// </summary>
		public PlayerType PlayerTypeForDisplay
		{
			get
			{
				if (PlayerType == PlayerType.Network && Profile != null && Profile.PlayerId.PlayerType.IsRobot())
				{
					return Profile.PlayerId.PlayerType;
				}
				return PlayerType;
			}
		}

		public int CharacterIndex
		{
			get { return Profile.CharacterIndex; }
			set { Profile.CharacterIndex = value; }
		}

		public AvatarType AvatarType
		{
			get { return (AvatarType)CharacterIndex; }
			set { CharacterIndex = (int)value; }
		}

		public bool IsHuman
		{
			get { return PlayerType.IsHuman(); }
		}

		public bool IsRobot
		{
			get { return PlayerTypeForDisplay.IsRobot(); }
		}

		/// <summary>
		/// A human seat whose controller has been unplugged.
		/// </summary>
		public bool IsControllerDisconnected
		{
			get { return PlayerType == PlayerType.Local && LocalController.Id != ControllerId.None && !LocalController.IsConnected; }
		}

		/// <summary>
		/// Raised when the seat changes type and the change should be announced.
		/// </summary>
		public event EventHandler PlayerTypeChanged;

		public void SetSimulation(ISimulation simulation)
		{
			if (Simulation != null && Simulation != simulation)
			{
				GamePerformance = new GamePerformance(Simulation.IsSinglePlayer && Simulation.HasWonGame);
			}
			Simulation = simulation;
			if (simulation != null)
			{
				Brain.SetSimulation(simulation, null);
			}
		}

		public void Confirm()
		{
			PlayerState = PlayerState.Ready;
		}

		public void Unconfirm()
		{
			PlayerState = PlayerState.Waiting;
		}

		/// <summary>
		/// Empties the seat: the human (if any) leaves with their profile and controller.
		/// </summary>
		public void RevertToNone(bool sendEventMessage)
		{
			LocalController = NullController.Instance;
			PlayerState = PlayerState.Waiting;
			SetType(PlayerType.None, null);
			if (sendEventMessage && PlayerTypeChanged != null)
			{
				PlayerTypeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Hands the seat to a robot. The controller stays, so its owner can pick it up again.
		/// </summary>
		public void MakeRobot()
		{
			if (!PlayerType.IsRobot())
			{
				SetType(PlayerType.RobotBeginner, null);
			}
		}

		public void MakeLocal(IPlayerProfile profile, IController controller)
		{
			LocalController = controller ?? NullController.Instance;
			SetType(PlayerType.Local, profile);
		}

		public void MakeNetwork(IPlayerProfile profile, IController controller)
		{
			LocalController = controller ?? NullController.Instance;
			SetType(PlayerType.Network, profile);
		}

		/// <summary>
		/// Cycles an empty or robot seat: None, RobotBeginner ... RobotNightmare. Human seats and
		/// the last robot stay as they are.
		/// </summary>
		public void AdvanceToNextType()
		{
			if (PlayerType == PlayerType.None)
			{
				SetType(PlayerType.RobotBeginner, null);
			}
			else if (PlayerType.IsRobot() && PlayerType != PlayerType.RobotNightmare)
			{
				SetType(PlayerType + 1, null);
			}
		}

		/// <summary>
		/// The reverse of AdvanceToNextType: a robot steps down, RobotBeginner empties the seat.
		/// </summary>
		public void AdvanceToPreviousType()
		{
			if (PlayerType == PlayerType.RobotBeginner)
			{
				SetType(PlayerType.None, null);
			}
			else if (PlayerType.IsRobot())
			{
				SetType(PlayerType - 1, null);
			}
		}

		public void Clear(PlayerClearReason reason)
		{
			Brain.Clear(reason);
		}

		/// <summary>
		/// Shakes the controller, unless the player turned vibration off or rumble is paused.
		/// </summary>
		public void Rumble(RumbleLevel level, float duration)
		{
			if (!isRumblePaused && Profile != null && Profile.ShouldVibrate && LocalController.Rumbler.CanRumble)
			{
				LocalController.Rumbler.Rumble(level, duration);
			}
		}

		/// <summary>
		/// While paused (e.g. the game is paused), Rumble does nothing.
		/// </summary>
		public void PauseRumble(bool isPaused)
		{
			isRumblePaused = isPaused;
		}

		/// <summary>
		/// The seat's state is its type, readiness, character and slot: four bytes.
		/// </summary>
		public void SerializeOutGameState(ref byte[] gameState, out bool hasNewState)
		{
			byte type = (byte)PlayerType;
			byte state = (byte)PlayerState;
			byte character = (byte)CharacterIndex;
			byte slot = (byte)Slot;
			hasNewState = gameState == null || gameState.Length != 4 || gameState[0] != type || gameState[1] != state || gameState[2] != character || gameState[3] != slot;
			if (hasNewState)
			{
				gameState = new[] { type, state, character, slot };
			}
		}

		public void Dispose()
		{
			if (Brain != null)
			{
				Brain.Dispose();
				Brain = null;
			}
		}

		/// <summary>
		/// A human type takes the given profile; other types use a seat profile of that type, made
		/// when the type changes. The new brain takes over the current simulation.
		/// </summary>
		private void SetType(PlayerType playerType, IPlayerProfile humanProfile)
		{
			PlayerType = playerType;
			if (playerType.IsHuman() && humanProfile != null)
			{
				Profile = humanProfile;
			}
			else
			{
				if (seatProfile == null || seatProfile.PlayerId.PlayerType != playerType)
				{
					IPlayerProfile previous = Profile;
					seatProfile = createSeatProfile(playerType);
					if (previous != null)
					{
						seatProfile.CharacterIndex = previous.CharacterIndex;
					}
				}
				Profile = seatProfile;
			}

			if (Brain != null)
			{
				Brain.Dispose();
			}
			Brain = createBrain(this);
			if (Simulation != null)
			{
				Brain.SetSimulation(Simulation, null);
			}
		}
	}
}
