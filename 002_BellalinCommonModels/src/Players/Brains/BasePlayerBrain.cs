using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Brains.States;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.States;

namespace Bellalin.Common.Models.Players.Brains
{
    /// <summary>
    /// Common part of the brains that drive a ship through a queue of states
    /// </summary>
    public abstract class BasePlayerBrain : IPlayerBrain
    {
        /// <summary>
        /// Creates a brain for the player
        /// </summary>
        protected BasePlayerBrain(IPlayer player)
        {
            Player = player;
            StateManager = new StateManager<IState>();
            AllPlayersInMatch = new List<IPlayer> { player };
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~BasePlayerBrain()
        {
            Dispose(true);
        }

        /// <summary>
        /// Gets the name of the brain
        /// </summary>
        public virtual string Id
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Gets the player this brain plays for
        /// </summary>
        public IPlayer Player { get; private set; }

        /// <summary>
        /// Gets or sets the simulation being controlled
        /// </summary>
        public ISimulation Simulation { get; protected set; }

        /// <summary>
        /// Gets or sets the players of the match, handed to the simulation's moves
        /// </summary>
        public List<IPlayer> AllPlayersInMatch { get; set; }

        /// <summary>
        /// Gets the queue of steps the brain is carrying out
        /// </summary>
        protected StateManager<IState> StateManager { get; private set; }

        /// <summary>
        /// Attaches the brain to a simulation
        /// </summary>
        public abstract void SetSimulation(ISimulation simulation, int? position);

        /// <summary>
        /// Runs the brain for one frame
        /// </summary>
        public abstract void Think(float elapsedTime);

        /// <summary>
        /// Drops every queued step
        /// </summary>
        public virtual void Clear(PlayerClearReason clearReason)
        {
            StateManager.Clear();
        }

        /// <summary>
        /// Gets how long to wait after an action before the next one
        /// </summary>
        public virtual float GetDelayTime(ActionType actionType)
        {
            return 0f;
        }

        /// <summary>
        /// Called just before the second shot of a double shot is fired
        /// </summary>
        public virtual void OnBeforeDoubleShotSecondShotFired(ISimulation simulation, int columnIndex)
        {
        }

        /// <summary>
        /// Carries out one action on the simulation
        /// </summary>
        /// <returns>True when the action was legal and taken</returns>
        public bool ExecuteAction(ActionType actionType)
        {
            if (Simulation == null || Simulation.Ship == null)
                return false;

            if (actionType.Matches(ActionType.Fire) || actionType.Matches(ActionType.ForceMiss) || actionType.Matches(ActionType.ForceWhiff))
                return Simulation.FireWeapon(false, !actionType.Matches(ActionType.Fire)) != ActionType.None;
            if (actionType.Matches(ActionType.MoveShipLeft) || actionType.Matches(ActionType.MoveClockwise))
                return Simulation.MoveLeft(false, AllPlayersInMatch);
            if (actionType.Matches(ActionType.MoveShipRight) || actionType.Matches(ActionType.MoveCounterClockwise))
                return Simulation.MoveRight(false, AllPlayersInMatch);
            if (actionType.Matches(ActionType.SnapLeft))
                return Simulation.SlideLeft(false, AllPlayersInMatch);
            if (actionType.Matches(ActionType.SnapRight))
                return Simulation.SlideRight(false, AllPlayersInMatch);
            if (actionType.Matches(ActionType.ResetPuzzle))
                return Simulation.ResetPuzzle(false, false);

            return false;
        }

        /// <summary>
        /// Queues a move of the ship to a column, optionally firing once there
        /// </summary>
        protected void EnqueueSeekAndDestroy(int column, int numberOfColumns, bool fire, bool fireAndMiss, bool fireAndWhiff, bool isFromNetwork, uint tick)
        {
            StateManager.Enqueue(PoolManager.GetNewSeekAndDestroy(this, Simulation, column, numberOfColumns, isFromNetwork, fire, fireAndMiss, fireAndWhiff, false, tick));
        }

        /// <summary>
        /// Queues a move of the ship to a column, snapping across the board where that is shorter
        /// </summary>
        protected void EnqueueSeekAndDestroy(int column, int numberOfColumns, bool fire, bool fireAndMiss, bool fireAndWhiff, bool useSnapIfAvailable)
        {
            StateManager.Enqueue(PoolManager.GetNewSeekAndDestroy(this, Simulation, column, numberOfColumns, false, fire, fireAndMiss, fireAndWhiff, useSnapIfAvailable, 0u));
        }

        /// <summary>
        /// Queues up to two wanders to random columns, the first with the first probability and
        /// the second, only after the first, with the secondary probability
        /// </summary>
        protected void EnqueueNewRandomColumnMovement(System.Random random, int currentColumn, float firstRandomMovementProbability, float secondaryRandomMovementProbability, bool knowsHowToSnap)
        {
            if (Simulation == null)
                return;

            var numberOfColumns = Simulation.Board.NumberOfColumns;
            if (random.NextDouble() < firstRandomMovementProbability)
            {
                var column = random.Next(numberOfColumns);
                if (column != currentColumn)
                    EnqueueSeekAndDestroy(column, numberOfColumns, false, false, false, knowsHowToSnap);

                if (random.NextDouble() < secondaryRandomMovementProbability)
                {
                    var secondColumn = random.Next(numberOfColumns);
                    if (secondColumn != column)
                        EnqueueSeekAndDestroy(secondColumn, numberOfColumns, false, false, false, knowsHowToSnap);
                }
            }
        }

        /// <summary>
        /// Queues a move once the ship can move
        /// </summary>
        protected void EnqueueMove(uint tick, ActionType moveAction)
        {
            StateManager.Enqueue(PoolManager.GetNewWaitingForShip(this, Simulation, tick, moveAction, Player.PlayerType == PlayerType.Network));
            StateManager.Enqueue(PoolManager.GetNewExecuting(this, tick, moveAction, GetDelayTime(moveAction)));
        }

        /// <summary>
        /// Queues a shot once the ship can fire
        /// </summary>
        protected void EnqueueFire(uint tick)
        {
            EnqueueMove(tick, ActionType.Fire);
        }

        /// <summary>
        /// Queues an action once the simulation meets the constraint
        /// </summary>
        protected void EnqueueAction(uint tick, ActionType actionType, InputConstraint inputConstraint)
        {
            StateManager.Enqueue(PoolManager.GetNewWaitingForSimulation(Simulation, inputConstraint));
            StateManager.Enqueue(PoolManager.GetNewExecuting(this, tick, actionType, GetDelayTime(actionType)));
        }

        /// <summary>
        /// Releases the brain
        /// </summary>
        public void Dispose()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases what the brain holds
        /// </summary>
        /// <param name="isBeforeFinalize">True when called from the finalizer</param>
        protected virtual void Dispose(bool isBeforeFinalize)
        {
        }
    }
}
