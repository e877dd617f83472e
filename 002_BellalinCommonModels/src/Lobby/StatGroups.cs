namespace Bellalin.Common.Models.Lobby
{
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// The rows of each stats page: a label, the lifetime stat it shows and the format of its
    /// value. Only stats kept between games appear.
    /// </summary>
    public static class StatGroups
    {
        /// <summary>The lifetime totals shown first.</summary>
        public static readonly StatValuePair[] OverallStats =
        {
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
            new StatValuePair(StringId.StatBestChainBonus, StatType.BestChainBonus, StringId.StatValue),
            new StatValuePair(StringId.StatBestClears, StatType.ClearedBlockCount, StringId.StatValue),
            new StatValuePair(StringId.StatGarbageBlasted, StatType.GarbageBlasted, StringId.StatValue),
            new StatValuePair(StringId.StatTimeInDanger, StatType.TimeInDanger, StringId.Seconds),
            new StatValuePair(StringId.StatMatchTimeElapsed, StatType.TotalPlayTimeInSeconds, StringId.FriendlyTime),
        };

        /// <summary>Progress through the story.</summary>
        public static readonly StatValuePair[] StoryGeneralStats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
            new StatValuePair(StringId.StatMatchTimeElapsed, StatType.TotalPlayTimeInSeconds, StringId.FriendlyTime),
        };

        /// <summary>Marathon: glass raised in all games and the best before a mismatch.</summary>
        public static readonly StatValuePair[] MarathonStats =
        {
            new StatValuePair(StringId.MarathonArcade, StatType.TotalMarathonGlassRaised, StringId.StatValue),
            new StatValuePair(StringId.Marathon, StatType.MarathonGlassRaisedBeforeMismatch, StringId.StatValue),
        };

        /// <summary>Heartbeat: the longest run.</summary>
        public static readonly StatValuePair[] HeartbeatStats =
        {
            new StatValuePair(StringId.HeartbeatArcade, StatType.BestDecisecondsElapsedSinceFirstBlockShotInHeartbeat, StringId.TimeDeciseconds),
        };

        /// <summary>Infinipuzzle: the best round without a modifier and with each one.</summary>
        public static readonly StatValuePair[] InfinipuzzleStats =
        {
            new StatValuePair(StringId.InfinipuzzleArcade, StatType.BestInfinipuzzleRoundUsingNoModifier, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierShotBlockers, StatType.BestInfinipuzzleRoundUsingShotBlockers, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierWildcards, StatType.BestInfinipuzzleRoundUsingWildcards, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierRepeatedColorLock, StatType.BestInfinipuzzleRoundUsingRepeatedColorLock, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierSprouts, StatType.BestInfinipuzzleRoundUsingSprouts, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierStaggeredBlockLock, StatType.BestInfinipuzzleRoundUsingStaggeredBlockLock, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierRowShift, StatType.BestInfinipuzzleRoundUsingRowShift, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierDoubleShot, StatType.BestInfinipuzzleRoundUsingDoubleShot, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierColumnFlip, StatType.BestInfinipuzzleRoundUsingColumnFlip, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierSecondShotPassThrough, StatType.BestInfinipuzzleRoundUsingSecondShotPassThrough, StringId.StatValue),
            new StatValuePair(StringId.ConfigurationModifierNoRepeatedColumns3, StatType.BestInfinipuzzleRoundUsingNoRepeatedColumns3, StringId.StatValue),
        };

        /// <summary>Battle and Elimination: the best chain and clears.</summary>
        public static readonly StatValuePair[] BattleStats =
        {
            new StatValuePair(StringId.StatBestChainBonus, StatType.BestChainBonus, StringId.StatValue),
            new StatValuePair(StringId.StatGarbageBlasted, StatType.GarbageBlasted, StringId.StatValue),
        };

        /// <summary>Puzzle race: the best clears.</summary>
        public static readonly StatValuePair[] PuzzleRaceStats =
        {
            new StatValuePair(StringId.StatBestClears, StatType.ClearedBlockCount, StringId.StatValue),
        };

        /// <summary>Tug of war: the shortest and longest games.</summary>
        public static readonly StatValuePair[] TugOfWarStats =
        {
            new StatValuePair(StringId.TugOfWar, StatType.ShortestDecisecondsElapsedSinceFirstBlockShotInTugOfWar, StringId.TimeDeciseconds),
            new StatValuePair(StringId.TugOfWar, StatType.LongestDecisecondsElapsedSinceFirstBlockShotInTugOfWar, StringId.TimeDeciseconds),
        };

        /// <summary>Story world 1.</summary>
        public static readonly StatValuePair[] StoryWorld1Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 2.</summary>
        public static readonly StatValuePair[] StoryWorld2Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 3.</summary>
        public static readonly StatValuePair[] StoryWorld3Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 4.</summary>
        public static readonly StatValuePair[] StoryWorld4Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 5.</summary>
        public static readonly StatValuePair[] StoryWorld5Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 6.</summary>
        public static readonly StatValuePair[] StoryWorld6Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 7.</summary>
        public static readonly StatValuePair[] StoryWorld7Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 8.</summary>
        public static readonly StatValuePair[] StoryWorld8Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 9.</summary>
        public static readonly StatValuePair[] StoryWorld9Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 10.</summary>
        public static readonly StatValuePair[] StoryWorld10Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 11.</summary>
        public static readonly StatValuePair[] StoryWorld11Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.Story, StatType.TotalMatchVictoriesStoryLevel, StringId.StatValue),
        };

        /// <summary>Story world 12, the last, with its own records.</summary>
        public static readonly StatValuePair[] StoryWorld12Stats =
        {
            new StatValuePair(StringId.StoryModeName, StatType.FurthestStoryLevelCompleted, StringId.LevelId),
            new StatValuePair(StringId.World12Stats, StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12, StringId.TimeSeconds),
            new StatValuePair(StringId.ResetPuzzle, StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12, StringId.StatValue),
        };
    }
}
