using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Simulations.States
{
	/// <summary>
	/// Keeps a ship's victory dance going after it has left the board, until the dance ends
	/// </summary>
	internal class Dancing : IState
	{
		private IShip ship;

		public Dancing(IShip ship)
		{
			this.ship = ship;
		}

		public bool IsComplete
		{
			get { return ship == null || !ship.IsDancing; }
		}

		public bool SkipFlush { get; set; }

		public void Enter()
		{
		}

		public void Update(ref float elapsedTime)
		{
			if (!IsComplete)
			{
				ship.Update(elapsedTime);
				elapsedTime = 0f;
			}
		}

		public void GCFlush()
		{
			ship = null;
		}
	}
}
