using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Makes the players that sit in a session's seats.
	/// </summary>
	public interface IPlayerFactory
	{
		/// <summary>
		/// A seat of the given type driven by the controller; profile is null for robots and empty
		/// seats, which get a profile of their own.
		/// </summary>
		IPlayer Create(IPlayerProfile profile, PlayerType playerType, IController controller);
	}
}
