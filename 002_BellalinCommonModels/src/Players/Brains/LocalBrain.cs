/*
 * Turns controller input into queued actions for a human or network-driven player and runs idle
 * timers. The constructor subscribes OnInputDetected to the input manager and Dispose removes it,
 * so the brain keeps receiving input until it is disposed. OnInputDetected filters events by
 * controller and player type, turning column actions into seek-and-destroy steps and other input
 * into moves, fires or raw actions. Think advances the StateManager each frame, turns an idle
 * local player into a robot and offers hints after the configured times. Accepted input resets
 * those timers.
 */
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;

namespace Bellalin.Common.Models.Players.Brains
{
    internal class LocalBrain : BasePlayerBrain
    {
        private readonly IInputManager inputManager;
        private readonly LocalPlayerSettings localPlayerSettings;
        private float timeSinceLastInput;
        private float timeTillHint;

        public LocalBrain(IPlayer player, IInputManager inputManager, LocalPlayerSettings localPlayerSettings)
            : base(player)
        {
            this.inputManager = inputManager;
            this.localPlayerSettings = localPlayerSettings;
            this.inputManager.InputDetected += OnInputDetected;
        }

        /// <summary>
        /// Network input may carry several of these at once, and each one that matches is queued.
        /// </summary>
        private static readonly ActionType[] MovementTypes = new[]
        {
            ActionType.MoveShipLeft, ActionType.MoveShipRight, ActionType.SnapLeft, ActionType.SnapRight
        };

        public override void SetSimulation(ISimulation simulation, int? position)
        {
            Simulation = simulation;
            // A ship is added only when the simulation is not already in active play; -1 is passed
            // when position is null.
            if (!Simulation.IsActivelyPlaying)
            {
                Simulation.AddShip(position.HasValue ? position.Value : -1);
            }

            // Resets the idle timer so a new simulation does not start close to reverting to a
            // robot.
            timeSinceLastInput = 0f;
        }

        public override void Think(float elapsedTime)
        {
            this.StateManager.Update(elapsedTime);
            // The idle timer runs only while reverting is enabled and play is active, and stays at
            // zero otherwise; only a Local player type is turned into a robot.
            if (localPlayerSettings.ShouldRevertToRobot && Simulation.IsActivelyPlaying)
            {
                timeSinceLastInput += elapsedTime;
                if (timeSinceLastInput > localPlayerSettings.TimeTillRevertToRobot &&
                    Player.PlayerType == PlayerType.Local)
                {
                    Player.MakeRobot();
                }
            }
            else
            {
                timeSinceLastInput = 0f;
            }

            // The hint timer restarts after each hint and stays at zero while hints are off or
            // play is inactive.
            if (Simulation.IsActivelyPlaying && Simulation.AreHintsEnabled)
            {
                timeTillHint += elapsedTime;
                if (timeTillHint > localPlayerSettings.TimeTillHint)
                {
                    timeTillHint = 0f;
                    Simulation.OfferHint();
                }
            }
            else
            {
                timeTillHint = 0f;
            }
        }

        protected override void Dispose(bool isBeforeFinalize)
        {
            // Unsubscribes, so the input manager stops calling into this brain.
            inputManager.InputDetected -= OnInputDetected;
        }

        private void OnInputDetected(object sender, InputEventArgs e)
        {
            // Takes events only from the player's own controller, or when it equals the event
            // controller's linked controller, and only for human player types.
            if ((!Player.LocalController.Equals(e.Controller) && !Player.LocalController.Equals(e.Controller.LinkedController)) || !Player.PlayerType.IsHuman())
            {
                return;
            }

            // Because && binds tighter than ||, network players skip the CanTakeInput and
            // IsHandled checks, but a null Simulation always stops here.
            if (Simulation == null || (!Simulation.CanTakeInput || e.IsHandled) && Player.PlayerType != PlayerType.Network)
            {
                return;
            }

            var actionType = e.InputType;
            bool isNetwork = Player.PlayerType == PlayerType.Network;

            if (actionType.Matches(ActionType.ActOnColumn))
            {
                int numberOfColumns = Simulation.Board.NumberOfColumns;
                int column = 0;

                // Column flags map to zero-based indexes 0 to 6; any other value leaves column 0.
                switch (actionType & ActionType.ActOnColumn)
                {
                    case ActionType.ActOnColumn1:
                        column = 0;
                        break;

                    case ActionType.ActOnColumn2:
                        column = 1;
                        break;

                    case ActionType.ActOnColumn3:
                        column = 2;
                        break;

                    case ActionType.ActOnColumn4:
                        column = 3;
                        break;

                    case ActionType.ActOnColumn5:
                        column = 4;
                        break;

                    case ActionType.ActOnColumn6:
                        column = 5;
                        break;

                    case ActionType.ActOnColumn7:
                        column = 6;
                        break;
                }

                // Fire is requested only in Playing state or for a network player; the miss and
                // whiff flags and the tick are passed on unchanged.
                EnqueueSeekAndDestroy(column,
                    numberOfColumns,
                    (Simulation.SimulationState == SimulationState.Playing || isNetwork) && actionType.Matches(ActionType.Fire),
                    actionType.Matches(ActionType.FireAndMiss),
                    actionType.Matches(ActionType.FireAndWhiff),
                    isNetwork,
                    e.Tick);
                timeSinceLastInput = 0;
                timeTillHint = 0;
                return;
            }

            // Network input is applied in full: every matching movement, a fire, a reset and even
            // an empty action are queued.
            if (isNetwork)
            {
                timeSinceLastInput = 0;
                timeTillHint = 0;
                for (int i = 0; i < MovementTypes.Length; i++)
                {
                    if (actionType.Matches(MovementTypes[i]))
                    {
                        EnqueueMove(e.Tick, MovementTypes[i]);
                    }
                }

                if (actionType.Matches(ActionType.Fire))
                {
                    EnqueueFire(e.Tick);
                }

                if (actionType.Matches(ActionType.ResetPuzzle))
                {
                    EnqueueAction(e.Tick, ActionType.ResetPuzzle, e.InputConstraint);
                }

                if (ActionType.None == actionType)
                {
                    // Waiting still has effect on simulation.            
                    EnqueueAction(e.Tick, ActionType.None, e.InputConstraint);
                }
            }
            else // local player
            {
                // Local input queues at most one action, chosen in the order fire, right, left,
                // snap right, snap left, then anything else as a raw action. Only fire resets the
                // hint timer.
                timeSinceLastInput = 0;
                // ActionOnColumn should have been covered by previous case
                if (actionType.Matches(ActionType.Fire))
                {
                    timeTillHint = 0;
                }

                if (actionType.Matches(ActionType.Fire))
                {
                    EnqueueFire(e.Tick);
                }
                else if (actionType.Matches(ActionType.MoveShipRight))
                {
                    EnqueueMove(e.Tick, ActionType.MoveShipRight);
                }
                else if (actionType.Matches(ActionType.MoveShipLeft))
                {
                    EnqueueMove(e.Tick, ActionType.MoveShipLeft);
                }
                else if (actionType.Matches(ActionType.SnapRight))
                {
                    EnqueueMove(e.Tick, ActionType.SnapRight);
                }
                else if (actionType.Matches(ActionType.SnapLeft))
                {
                    EnqueueMove(e.Tick, ActionType.SnapLeft);
                }
                else
                {
                    // ActionOnColumn should have been covered by previous case
                    // ResetPuzzle should have been covered by previous case
                    // Try to enqueue anyway, just in case some weirdness is going on
                    EnqueueAction(e.Tick, actionType, e.InputConstraint);
                }
            }
        }
    }
}
