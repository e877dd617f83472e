/*
 * When started, this state plays the board-clear sound, then marks every living block in each
 * column as destroyed from loss and sends it flying. It has no delay. Once 0.6 seconds of updates
 * have passed, it empties the board. If the player has a brain, it then clears that brain for a
 * respawn or a round change, depending on the flag given at construction.
 */
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.BoardPieces.States;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations.States
{
	/// <summary>
	/// Sends the blocks of a board flying off, then empties it
	/// </summary>
	internal class Clearing : TimedSimulationState
	{
		private const float ClearTime = 0.6f;
		private IBoard board;
		private IPlayer player;
		private SimulationStalemate simulationStalemate;
		private readonly ISoundPlayer soundPlayer;
		private readonly bool clearForRespawn;

		public Clearing(IBoard board, IPlayer player, SimulationStalemate simulationStalemate, ISoundPlayer soundPlayer, bool clearForRespawn)
			: base(0f, ClearTime)
		{
			this.board = board;
			this.player = player;
			this.simulationStalemate = simulationStalemate;
			this.soundPlayer = soundPlayer;
			this.clearForRespawn = clearForRespawn;
		}

		protected override void OnStart()
		{
			soundPlayer.Play(SoundEffect.BoardClear);
			for (int i = 0; i < board.Columns.Length; i++)
			{
				for (int j = 0; j < board.Columns[i].Count; j++)
				{
					var block = board.Columns[i][j];
					// Only living blocks change state and fly; blocks that are not alive keep
					// their state.
					if (block.IsAlive)
					{
						block.BlockState = BlockState.DestroyedFromLoss;
						block.Fly();
					}
				}
			}
		}

		protected override void OnProgress(float progress)
		{
		}

		protected override void OnFinish()
		{
			// The board is emptied only in OnFinish, after the full ClearTime, so the flying
			// blocks stay on the board until then.
			board.Clear();
			if (player.Brain != null)
				player.Brain.Clear(clearForRespawn ? PlayerClearReason.ForRespawn : PlayerClearReason.RoundChange);
		}

		/// <summary>
		/// Drops the board, player and stalemate references; the readonly sound player and flag
		/// stay set.
		/// </summary>
		public override void GCFlush()
		{
			board = null;
			player = null;
			simulationStalemate = null;
		}
	}
}
