/*
 * Drives a player's ship to a target column and then, if asked, fires, as one state in a brain's
 * state machine. Each step is a pair of pooled sub-states built for one action: a waiting state
 * that is entered at once, and an executing state queued behind it. Update runs the current
 * sub-state, promotes the queued one when it completes, and asks AdvanceState for the next step
 * when none is left. Reset must run before Enter, and GCFlush drops the references and flushes any
 * sub-states still held.
 */
using System;

using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains.States
{
	class SeekAndDestroy : IState
	{
		public bool IsComplete { get; private set; }

		public bool SkipFlush { get; set; }

		private BasePlayerBrain brain;
		private ISimulation simulation;

		private uint tick;

		private int lastColumn;
		private int destinationColumn;
		private int numberOfColumns;
		private bool isFromNetwork;

		private ActionType fireAction;
		private bool useSnapIfAvailable;

		private IState currentState;
		private IState nextState;

		public void GCFlush()
		{
			this.brain = null;
			this.simulation = null;

			if (this.currentState != null)
			{
				this.currentState.GCFlush();
				this.currentState = null;
			}

			if (this.nextState != null)
			{
				this.nextState.GCFlush();
				this.nextState = null;
			}
		}

		/// <summary>
		/// Reset chooses the fire action once. If fire is false there is no fire action, whatever
		/// the other flags say; otherwise ForceMiss wins over ForceWhiff, and plain Fire is used
		/// when neither is set.
		/// </summary>
		public void Reset(BasePlayerBrain brain, ISimulation simulation, int destinationColumn, int numberOfColumns, bool isFromNetwork, bool fire, bool fireAndMiss, bool fireAndWhiff, bool useSnapIfAvailable, uint tick)
		{
			this.brain = brain;
			this.tick = tick;
			this.simulation = simulation;

			this.lastColumn = -1;
			this.destinationColumn = destinationColumn;
			this.numberOfColumns = numberOfColumns;
			this.isFromNetwork = isFromNetwork;
			this.fireAction = fire ? (fireAndMiss ? ActionType.ForceMiss : fireAndWhiff ? ActionType.ForceWhiff : ActionType.Fire) : ActionType.None;
			this.useSnapIfAvailable = useSnapIfAvailable;
			this.IsComplete = false;
		}

		/// <summary>
		/// Enter runs one Update with zero time, so the first step is scheduled at once, but any
		/// waiting sub-state stops the loop.
		/// </summary>
		public void Enter()
		{
			float elapsedTime = 0.0f;
			Update(ref elapsedTime);
		}

		public void Update(ref float elapsedTime)
		{
			while (!this.IsComplete)
			{
				if (this.currentState != null)
				{
					this.currentState.Update(ref elapsedTime);
					if (this.currentState.IsComplete)
					{
						this.currentState.GCFlush();
						this.currentState = this.nextState;
						if (this.nextState != null)
						{
							this.nextState.Enter();
							this.nextState = null;
							continue;
						}
					}
				}

				if (this.currentState == null)
				{
					if (!AdvanceState(ref elapsedTime))
					{
						break;
					}
				}
				else
				{
					// If a sub-state has not completed and no time is left to spend, this frame's
					// work ends.
					if (elapsedTime <= 0.0f)
					{
						break;
					}
				}
			}
		}

		public override string ToString()
		{
			return string.Format("SeekAndDestroy to {0} fire {1} at {2}", destinationColumn, fireAction, tick);
		}

		private bool AdvanceState(ref float elapsedTime)
		{			
			if (simulation == null)
			{
				// If the simulation is null then we're shutting down, so stop thinking.
				IsComplete = true;
				return false;
			}

			int currentColumn = simulation.Ship.Column;

			int distance = Math.Abs(destinationColumn - currentColumn);
			int direction = Math.Sign(destinationColumn - currentColumn);
			// With snapping, a trip longer than half the columns goes the other way. With 8
			// columns, from 1 to 6 the distance 5 exceeds 4, so direction flips from +1 to -1 and
			// the move becomes MoveClockwise.
			if (useSnapIfAvailable && distance > numberOfColumns / 2f)
			{
				direction *= -1;
			}

			ActionType moveAction = (direction > 0) ? ActionType.MoveCounterClockwise : ActionType.MoveClockwise;
			
			if (currentColumn != destinationColumn)
			{
				// If the column has not changed since the last queued move, the step is treated as
				// stalled: elapsed time is spent and false is returned so Update stops, and the
				// next Update tries again.
				if (lastColumn == currentColumn)
				{
					lastColumn = -1;
					elapsedTime = 0.0f;
					return false;
				}
				else
				{
					lastColumn = currentColumn;
					ActionType action;
					if (useSnapIfAvailable && (destinationColumn == 0 && currentColumn != 1 || currentColumn == numberOfColumns - 1 && direction == 1))
					{
						action = ActionType.SnapLeft;
					}
					else if (useSnapIfAvailable && (numberOfColumns - 1 == destinationColumn && currentColumn != numberOfColumns - 2 || currentColumn == 0 && direction == -1))
					{
						action = ActionType.SnapRight;
					}
					else
					{
						action = moveAction;
					}

					currentState = PoolManager.GetNewWaitingForShip(brain, simulation, tick, action, isFromNetwork);
					currentState.Enter();
					nextState = PoolManager.GetNewExecuting(brain, tick, action, brain.GetDelayTime(action));
				}
			}
			else
			{
				if (fireAction != ActionType.None)
				{
					currentState = PoolManager.GetNewWaitingForShip(brain, simulation, tick, fireAction, isFromNetwork);
					currentState.Enter();
					nextState = PoolManager.GetNewExecuting(brain, tick, fireAction, brain.GetDelayTime(fireAction));
					// Clearing the fire action means the following AdvanceState, still at the
					// destination, marks the state complete.
					fireAction = ActionType.None;
				}
				else
				{
					this.IsComplete = true;
				}
			}

			return !IsComplete;
		}
	}
}
