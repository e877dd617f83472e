using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// A character standing on the story map: the player's avatar or a boss.  It carries out a
    /// queue of steps (moving between levels, hopping, starting a level) one after another.
    /// </summary>
    public class OverworldAvatar
    {
        private readonly Overworld overworld;
        private readonly Queue<IOverworldState> queue;
        private bool shotPending;
        private float shotTime;

        public OverworldAvatar(Overworld overworld, AvatarType? avatarType)
        {
            this.overworld = overworld;
            this.queue = new Queue<IOverworldState>();
            AvatarType = avatarType;
            MovementSpeedIncrease = 1f;
            AnimationState = CharacterAnimationState.Idle;
        }

        /// <summary>
        /// Gets or sets whether this is the player's avatar
        /// </summary>
        public bool IsPlayer { get; set; }

        /// <summary>
        /// Gets or sets whether this boss has been beaten, which shows it in colour
        /// </summary>
        public bool IsUnlocked { get; set; }

        /// <summary>
        /// Gets or sets whether this is the world's main boss
        /// </summary>
        public bool IsMainBoss { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets or sets the index of the boss's level
        /// </summary>
        public int BossLevelIndex { get; set; }

        /// <summary>
        /// Gets or sets the place of the boss among the bosses of its level
        /// </summary>
        public int BossSlot { get; set; }

        public AvatarType? AvatarType { get; set; }

        public CharacterAnimationState AnimationState { get; set; }

        /// <summary>
        /// Gets or sets the map position the avatar stands at
        /// </summary>
        public Vector2 AvatarPosition { get; set; }

        public float AvatarXOffset { get; set; }

        public float AvatarYOffset { get; set; }

        public float AvatarZOffset { get; set; }

        /// <summary>
        /// Gets or sets the factor on the time one hop between levels takes
        /// </summary>
        public float MovementSpeedIncrease { get; set; }

        /// <summary>
        /// Gets the particles of the map, for the avatar's after images
        /// </summary>
        public IBoardParticleContainer Particles
        {
            get { return overworld.Particles; }
        }

        /// <summary>
        /// Gets the step being carried out, or null
        /// </summary>
        public IOverworldState CurrentState { get; private set; }

        /// <summary>
        /// Gets whether the avatar is free to take a new order
        /// </summary>
        public bool CanAct
        {
            get { return CurrentState == null && queue.Count == 0; }
        }

        /// <summary>
        /// Queues a step
        /// </summary>
        public void Enqueue(IOverworldState state)
        {
            queue.Enqueue(state);
        }

        /// <summary>
        /// Drops every step, including the running one
        /// </summary>
        public void ClearQueue()
        {
            queue.Clear();
            CurrentState = null;
        }

        /// <summary>
        /// Runs the current step and starts the next one when it ends
        /// </summary>
        public void Update(float elapsedTime)
        {
            bool stepRan = CurrentState != null || queue.Count > 0;
            if (CurrentState != null && CurrentState.IsComplete)
                CurrentState = null;

            if (CurrentState == null && queue.Count > 0)
            {
                CurrentState = queue.Dequeue();
                CurrentState.Enter();
            }

            if (CurrentState != null)
            {
                CurrentState.Update(elapsedTime);
                if (CurrentState != null && CurrentState.IsComplete)
                    CurrentState = null;
            }

            // A level selected straight from input (not by a StartLevel step, which starts it
            // itself) starts once the shot has played for the same ready time.
            if (AnimationState == CharacterAnimationState.JustShot && CurrentState == null && !shotPending)
            {
                if (stepRan)
                    AnimationState = CharacterAnimationState.Idle;
                else
                    shotPending = true;
            }

            if (shotPending)
            {
                shotTime += elapsedTime;
                if (shotTime >= StartLevel.ReadyTime)
                {
                    shotPending = false;
                    shotTime = 0f;
                    AnimationState = CharacterAnimationState.Idle;
                    overworld.TryStartGame();
                }
            }
        }
    }
}
