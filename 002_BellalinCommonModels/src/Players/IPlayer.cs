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
	/// One seat in a match: who sits in it (profile, type), how it is driven (controller, brain)
	/// and its simulation.
	/// </summary>
	public interface IPlayer : IDisposable
	{
		IPlayerProfile Profile { get; }
		string Name { get; }
		IStatTracker Stats { get; }
		IChallengeMaker Challenges { get; }
		PlayerType PlayerType { get; }
		/// <summary>
		/// The type shown in the lobby; differs from PlayerType while a seat is being changed.
		/// </summary>
		PlayerType PlayerTypeForDisplay { get; }
		PlayerState PlayerState { get; }
		IController LocalController { get; }
		IPlayerBrain Brain { get; }
		ISimulation Simulation { get; }
		/// <summary>
		/// The result of the last game, taken when its simulation is let go.
		/// </summary>
		GamePerformance GamePerformance { get; }
		IRandomHelperFactory RandomHelperFactory { get; }
		IAvatarSelector AvatarSelector { get; set; }
		AvatarType AvatarType { get; set; }
		int CharacterIndex { get; set; }
		int Slot { get; set; }
		bool IsHuman { get; }
		bool IsRobot { get; }
		bool IsControllerDisconnected { get; }
		bool HasShownOutOfGames { get; set; }
		bool HasShownMatchExactlyThreeNote { get; }
		/// <summary>
		/// Who may take this seat while it is free.
		/// </summary>
		OpenState OpenState { get; set; }

		void SetSimulation(ISimulation simulation);
		void Confirm();
		void Unconfirm();
		void RevertToNone(bool sendEventMessage);
		void MakeRobot();
		void MakeLocal(IPlayerProfile profile, IController controller);
		void MakeNetwork(IPlayerProfile profile, IController controller);
		void AdvanceToNextType();
		void AdvanceToPreviousType();
		void Clear(PlayerClearReason reason);
		void Rumble(RumbleLevel level, float duration);
		void PauseRumble(bool isPaused);
		/// <summary>
		/// Puts the seat's state for the other machines in gameState (a new array when it changed) and
		/// says whether it changed since the last call.
		/// </summary>
		void SerializeOutGameState(ref byte[] gameState, out bool hasNewState);
	}
}
