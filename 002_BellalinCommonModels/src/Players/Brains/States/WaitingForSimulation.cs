/*
 * Holds a brain's state machine until the simulation can take input and, depending on the
 * constraint, is not clearing, adding rows, configuring or animating. While the wait lasts, Update
 * spends the remaining elapsed time, which stops a caller's loop for that frame.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains.States
{
	class WaitingForSimulation : IState
	{
		public bool IsComplete
		{
			get
			{
				if (simulation == null)
				{
					return true; // if the simulation is null then we're shutting down
				}
				
				// A constraint with no case of its own needs only CanTakeInput.
				bool complete = simulation.CanTakeInput;
				if (complete)
				{
					switch (inputConstraint)
					{
						case InputConstraint.BoardEmpty:
						{
							complete = !(simulation.IsClearing);
							break;
						}
						case InputConstraint.NotAnimatingBoard:
						{
							complete = !(simulation.Board.IsAddingRows ||
								(simulation.SimulationState == SimulationState.Configuring));
							break;
						}
						case InputConstraint.NotAnimating:
						{
							complete = !simulation.IsAnimating;
							break;
						}
						default:
						{
							break;
						}
					}
				}

				return complete;
			}
		}

		public bool SkipFlush { get; set; }

		private ISimulation simulation;
		private InputConstraint inputConstraint;
				
		public void GCFlush()
		{
			this.simulation = null;
		}

		public void Reset(ISimulation simulation, InputConstraint inputConstraint)
		{
			this.simulation = simulation;
			this.inputConstraint = inputConstraint;
		}

		public void Enter()
		{	
			
		}

		/// <summary>
		/// Zeroing elapsedTime is how this state shows it used the frame. Completion is never
		/// stored; it is read live from the simulation.
		/// </summary>
		public void Update(ref float elapsedTime)
		{
			if (!IsComplete)
			{
				elapsedTime = 0.0f;
			}
		}

		public override string ToString()
		{
			return string.Format("WaitingForSimulation {0}", simulation.Slot);
		}
	}
}
