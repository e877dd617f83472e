namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// How a player did in their last game, kept after the game's simulation is let go.
	/// </summary>
	public class GamePerformance
	{
		public GamePerformance(bool isSoloWinner)
		{
			IsSoloWinner = isSoloWinner;
		}

		/// <summary>
		/// Won a single-player game.
		/// </summary>
		public bool IsSoloWinner { get; private set; }
	}
}
