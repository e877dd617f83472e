using System;

using Bellalin.Common.Models.Games.Modes;

namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// A profile's statistics. Each stat has a value and a delta: the part of the value gained since
	/// the last network sync, so two saves can be merged by adding deltas.
	/// </summary>
	public interface IStatTracker
	{
		event EventHandler<StatEvent> StatIncremented;

		uint Id { get; set; }
		uint DateLastSynced { get; set; }
		bool HasChanges { get; set; }
		float TimeSinceLastSave { get; set; }

		int Get(StatType stat);
		bool TryGet(StatType stat, out int value, out int delta);
		void Set(StatType stat, int value);
		void SetDelta(StatType stat, int delta);
		void Add(StatType stat, int amount);
		void Increment(params StatType[] stats);
		void Reset(params StatType[] stats);
		bool TrySetMax(StatType stat, int value);
		bool TrySetMin(StatType stat, int value);
		bool ShouldIncludeDelta(StatType stat);
		void ResetRoundStats();
		void ResetMatchStats();
		void ResetAll();
		void RecordBestInRound();
		int[] MarkAsLatest();
		bool HasPlayed();
		bool HasPlayed(ModeType modeType);
		bool HasPlayedStory(int world);
	}
}
