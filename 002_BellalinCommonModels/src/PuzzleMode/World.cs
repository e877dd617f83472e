using System.Collections.Generic;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// A world of the story map: its levels in play order, the match settings of each level, its
    /// practice puzzle and its look
    /// </summary>
    public abstract class World
    {
        protected World(
            int index,
            AvatarType player,
            Music music,
            BackgroundType background,
            StatType clearedStat,
            TransitionType transitionInType,
            TransitionType transitionOutType,
            Level[] levels,
            List<MatchModeSettings> levelSpecificMatchModeSettings,
            PracticePuzzleInfo practicePuzzleInfo,
            WorldTransitionArrow[] worldTransitionArrows)
        {
            Index = index;
            Player = player;
            Music = music;
            Background = background;
            ClearedStat = clearedStat;
            TransitionInType = transitionInType;
            TransitionOutType = transitionOutType;
            Levels = levels;
            LevelSpecificMatchModeSettings = levelSpecificMatchModeSettings;
            PracticePuzzleInfo = practicePuzzleInfo;
            WorldTransitionArrows = worldTransitionArrows;
        }

        /// <summary>
        /// Gets the index of the world, 0 for the first
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets the avatar the player plays the world as
        /// </summary>
        public AvatarType Player { get; private set; }

        public Music Music { get; private set; }

        public BackgroundType Background { get; private set; }

        /// <summary>
        /// Gets the stat that records the date the world was first cleared
        /// </summary>
        public StatType ClearedStat { get; private set; }

        public TransitionType TransitionInType { get; private set; }

        public TransitionType TransitionOutType { get; private set; }

        /// <summary>
        /// Gets the levels in play order
        /// </summary>
        public Level[] Levels { get; private set; }

        /// <summary>
        /// Gets the match settings of each level, in the order of <see cref="Levels"/>
        /// </summary>
        public List<MatchModeSettings> LevelSpecificMatchModeSettings { get; private set; }

        public PracticePuzzleInfo PracticePuzzleInfo { get; private set; }

        public WorldTransitionArrow[] WorldTransitionArrows { get; private set; }

        /// <summary>
        /// Gets whether this is the world of the trial
        /// </summary>
        public virtual bool IsTrialWorld
        {
            get { return false; }
        }
    }
}
