namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// The leaderboards: the game's own boards, then the Play Games boards that the Android code names.
	/// </summary>
	public enum ScoreboardId
	{
		Heartbeat,
		Infinipuzzle,
		InfinipuzzleColumnFlip,
		InfinipuzzleDoubleShot,
		InfinipuzzleFloatingBlockers,
		InfinipuzzleNoRepeatedColumns3,
		InfinipuzzleRepeatedColorLock,
		InfinipuzzleRowShift,
		InfinipuzzleSecondShotPassThrough,
		InfinipuzzleShotBlockers,
		InfinipuzzleSprouts,
		InfinipuzzleStaggeredBlockLock,
		InfinipuzzleWildcards,
		Marathon,
		OverallXp,
		Quests,
		BEAT_HIGH_SCORE_LB,
		DAILY_LB,
		EVENT_BOSS_KILL_LB,
		EVENT_LEVEL_LB,
		EVENT_TOTAL_COMPLETE_LB,
		FRIENDS_LB,
		GLOBAL_LB,
		LEVEL_LB,
		MAX_REACHED_LB,
		REVIVE_EVENT_LB,
		REVIVE_TODAY_LB,
		SCORECHASE_LB,
		SCORECHASE_LIVES_LB,
		SCORECHASE_MEDALS_LB,
		TOTAL_COMPLETE_LB,
		WEEKLY_LB
	}
}
