using System;
using System.Collections.Generic;
using System.Reflection;

using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// A profile's statistics. Round and Match stats (by their StatLifetime) are reset by the lobby;
	/// Lifetime stats are saved. Counting a lifetime stat up also grows its delta, the part not yet
	/// synced to the network save, so two saves can be merged by adding deltas.
	/// </summary>
	public class StatTracker : IStatTracker
	{
		/// <summary>
		/// The lifetime stats saved in the first stats section, in enum order. The save has no field
		/// tags, so this order is the file format.
		/// </summary>
		public static readonly StatType[] PersistedStats;

		/// <summary>
		/// The lifetime stats saved in the later (version 4) section: the world 12 records.
		/// </summary>
		public static readonly StatType[] PersistedStats2;

		private static readonly Dictionary<StatType, StatLifetimeType> Lifetimes = new Dictionary<StatType, StatLifetimeType>(StatTypeComparer.Instance);

		/// <summary>
		/// Lifetime stats that only a given mode produces; modes without one count as played once
		/// anything has been recorded.
		/// </summary>
		private static readonly Dictionary<ModeType, StatType[]> ModeStats = new Dictionary<ModeType, StatType[]>
		{
			{ ModeType.Marathon, new[] { StatType.TotalMarathonGlassRaised } },
			{ ModeType.Heartbeat, new[] { StatType.BestDecisecondsElapsedSinceFirstBlockShotInHeartbeat } },
			{ ModeType.TugOfWar, new[] { StatType.LongestDecisecondsElapsedSinceFirstBlockShotInTugOfWar, StatType.ShortestDecisecondsElapsedSinceFirstBlockShotInTugOfWar } },
			{ ModeType.StandardStoryPuzzle, new[] { StatType.TotalMatchVictoriesStoryLevel, StatType.FurthestStoryLevelCompleted } },
			{ ModeType.InfinitePuzzle, new[] { StatType.BestInfinipuzzleRoundUsingNoModifier, StatType.BestInfinipuzzleRoundUsingColumnFlip, StatType.BestInfinipuzzleRoundUsingDoubleShot, StatType.BestInfinipuzzleRoundUsingFloatingBlockers, StatType.BestInfinipuzzleRoundUsingNoRepeatedColumns3, StatType.BestInfinipuzzleRoundUsingRepeatedColorLock, StatType.BestInfinipuzzleRoundUsingRowShift, StatType.BestInfinipuzzleRoundUsingSecondShotPassThrough, StatType.BestInfinipuzzleRoundUsingShotBlockers, StatType.BestInfinipuzzleRoundUsingSprouts, StatType.BestInfinipuzzleRoundUsingStaggeredBlockLock, StatType.BestInfinipuzzleRoundUsingWildcards } }
		};

		private readonly IPlayerProfile profile;
		private readonly Dictionary<StatType, int> values = new Dictionary<StatType, int>(StatTypeComparer.Instance);
		private readonly Dictionary<StatType, int> deltas = new Dictionary<StatType, int>(StatTypeComparer.Instance);
		private readonly Dictionary<StatType, int> bestInRound = new Dictionary<StatType, int>(StatTypeComparer.Instance);

		static StatTracker()
		{
			var persisted = new List<StatType>();
			var persisted2 = new List<StatType>();
			foreach (FieldInfo field in typeof(StatType).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				var stat = (StatType)field.GetValue(null);
				var attribute = (StatLifetime)Attribute.GetCustomAttribute(field, typeof(StatLifetime));
				StatLifetimeType lifetime = attribute == null ? StatLifetimeType.Unknown : attribute.Lifetime;
				Lifetimes[stat] = lifetime;
				if (lifetime == StatLifetimeType.Lifetime)
				{
					(field.Name.Contains("World12") ? persisted2 : persisted).Add(stat);
				}
			}
			persisted.Sort();
			persisted2.Sort();
			PersistedStats = persisted.ToArray();
			PersistedStats2 = persisted2.ToArray();
		}

		public StatTracker(IPlayerProfile profile)
		{
			this.profile = profile;
		}

		public event EventHandler<StatEvent> StatIncremented;

		public uint Id { get; set; }
		public uint DateLastSynced { get; set; }
		public bool HasChanges { get; set; }
		public float TimeSinceLastSave { get; set; }

		/// <summary>
		/// True while saved values are being applied: changes then do not mark the tracker dirty.
		/// </summary>
		public bool IsMerging { get; set; }

		/// <summary>
		/// Copies the Round and Match stats (and the round bests) from one tracker to another.
		/// </summary>
		public static void CopyMatchStats(IStatTracker source, IStatTracker target)
		{
			foreach (KeyValuePair<StatType, StatLifetimeType> entry in Lifetimes)
			{
				if (entry.Value == StatLifetimeType.Round || entry.Value == StatLifetimeType.Match)
				{
					int value;
					int delta;
					if (source.TryGet(entry.Key, out value, out delta))
					{
						target.Set(entry.Key, value);
					}
					else
					{
						target.Reset(entry.Key);
					}
				}
			}
			var sourceTracker = source as StatTracker;
			var targetTracker = target as StatTracker;
			if (sourceTracker != null && targetTracker != null)
			{
				targetTracker.bestInRound.Clear();
				foreach (KeyValuePair<StatType, int> entry in sourceTracker.bestInRound)
				{
					targetTracker.bestInRound[entry.Key] = entry.Value;
				}
			}
		}

		/// <summary>
		/// Merges saved stats into target. With isLocal the source is this machine's own save and is
		/// taken as it is. Otherwise the source is the network copy: counted stats become its total
		/// plus the target's unsynced delta, and other stats keep the target's value when it has one.
		/// </summary>
		public static void Merge(IStatTracker source, IStatTracker target, bool isLocal)
		{
			if (source == null || target == null)
			{
				return;
			}
			var targetTracker = target as StatTracker;
			if (targetTracker != null)
			{
				targetTracker.IsMerging = true;
			}
			MergeStats(PersistedStats, source, target, isLocal);
			MergeStats(PersistedStats2, source, target, isLocal);
			if (targetTracker != null)
			{
				targetTracker.IsMerging = false;
			}
			if (isLocal)
			{
				target.Id = source.Id;
				target.DateLastSynced = source.DateLastSynced;
			}
			else
			{
				target.Id = Math.Max(target.Id, source.Id);
				target.DateLastSynced = Math.Max(target.DateLastSynced, source.DateLastSynced);
			}
			target.HasChanges = true;
		}

		public int Get(StatType stat)
		{
			int value;
			return values.TryGetValue(stat, out value) ? value : 0;
		}

		public bool TryGet(StatType stat, out int value, out int delta)
		{
			deltas.TryGetValue(stat, out delta);
			return values.TryGetValue(stat, out value);
		}

		public void Set(StatType stat, int value)
		{
			values[stat] = value;
			MarkChanged(stat);
		}

		public void SetDelta(StatType stat, int delta)
		{
			deltas[stat] = delta;
		}

		/// <summary>
		/// Counts the stat up by amount; a saved stat's delta grows with it. Invalid stands for a
		/// stat that a mode does not keep, and counts nothing.
		/// </summary>
		public void Add(StatType stat, int amount)
		{
			if (stat == StatType.Invalid)
			{
				return;
			}
			values[stat] = Get(stat) + amount;
			if (GetLifetime(stat) == StatLifetimeType.Lifetime)
			{
				int delta;
				deltas.TryGetValue(stat, out delta);
				deltas[stat] = delta + amount;
			}
			MarkChanged(stat);
			if (StatIncremented != null)
			{
				StatIncremented(this, new StatEvent { Stat = stat });
			}
		}

		public void Increment(params StatType[] stats)
		{
			for (int i = 0; i < stats.Length; i++)
			{
				Add(stats[i], 1);
			}
		}

		public void Reset(params StatType[] stats)
		{
			for (int i = 0; i < stats.Length; i++)
			{
				values.Remove(stats[i]);
				deltas.Remove(stats[i]);
				MarkChanged(stats[i]);
			}
		}

		public bool TrySetMax(StatType stat, int value)
		{
			int current;
			if (values.TryGetValue(stat, out current) && current >= value)
			{
				return false;
			}
			Set(stat, value);
			return true;
		}

		public bool TrySetMin(StatType stat, int value)
		{
			int current;
			if (values.TryGetValue(stat, out current) && current <= value)
			{
				return false;
			}
			Set(stat, value);
			return true;
		}

		/// <summary>
		/// Only saved stats that are counted up carry a delta.
		/// </summary>
		public bool ShouldIncludeDelta(StatType stat)
		{
			return GetLifetime(stat) == StatLifetimeType.Lifetime && deltas.ContainsKey(stat);
		}

		public void ResetRoundStats()
		{
			RemoveStats(StatLifetimeType.Round);
		}

		public void ResetMatchStats()
		{
			RemoveStats(StatLifetimeType.Match);
			bestInRound.Clear();
		}

		public void ResetAll()
		{
			values.Clear();
			deltas.Clear();
			bestInRound.Clear();
			HasChanges = true;
		}

		/// <summary>
		/// Keeps, for each round stat, the best value any round of this match has reached.
		/// </summary>
		public void RecordBestInRound()
		{
			foreach (KeyValuePair<StatType, int> entry in values)
			{
				if (GetLifetime(entry.Key) == StatLifetimeType.Round)
				{
					int best;
					if (!bestInRound.TryGetValue(entry.Key, out best) || entry.Value > best)
					{
						bestInRound[entry.Key] = entry.Value;
					}
				}
			}
		}

		/// <summary>
		/// Called once the save reached the network: returns the synced deltas (one per entry of
		/// PersistedStats then PersistedStats2) and clears them.
		/// </summary>
		public int[] MarkAsLatest()
		{
			var synced = new int[PersistedStats.Length + PersistedStats2.Length];
			for (int i = 0; i < synced.Length; i++)
			{
				StatType stat = i < PersistedStats.Length ? PersistedStats[i] : PersistedStats2[i - PersistedStats.Length];
				int delta;
				deltas.TryGetValue(stat, out delta);
				synced[i] = delta;
			}
			deltas.Clear();
			return synced;
		}

		public bool HasPlayed()
		{
			for (int i = 0; i < PersistedStats.Length; i++)
			{
				if (Get(PersistedStats[i]) > 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool HasPlayed(ModeType modeType)
		{
			StatType[] modeStats;
			if (!ModeStats.TryGetValue(modeType, out modeStats))
			{
				return HasPlayed();
			}
			for (int i = 0; i < modeStats.Length; i++)
			{
				if (Get(modeStats[i]) > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True once the profile has attempted or cleared a level of the world (ids world * 100 + n).
		/// </summary>
		public bool HasPlayedStory(int world)
		{
			if (profile == null || profile.PlayerSettings == null)
			{
				return false;
			}
			foreach (LevelStatus status in profile.PlayerSettings.Levels.Values)
			{
				if (status.Id / 100 == world && (status.IsAttempted() || status.IsCleared()))
				{
					return true;
				}
			}
			return false;
		}

		private static StatLifetimeType GetLifetime(StatType stat)
		{
			StatLifetimeType lifetime;
			return Lifetimes.TryGetValue(stat, out lifetime) ? lifetime : StatLifetimeType.Unknown;
		}

		private static void MergeStats(StatType[] stats, IStatTracker source, IStatTracker target, bool isLocal)
		{
			for (int i = 0; i < stats.Length; i++)
			{
				int sourceValue;
				int sourceDelta;
				if (!source.TryGet(stats[i], out sourceValue, out sourceDelta))
				{
					continue;
				}
				int targetValue;
				int targetDelta;
				bool targetHasValue = target.TryGet(stats[i], out targetValue, out targetDelta);
				if (isLocal)
				{
					target.Set(stats[i], sourceValue);
					target.SetDelta(stats[i], sourceDelta);
				}
				else if (targetDelta > 0)
				{
					target.Set(stats[i], sourceValue + targetDelta);
				}
				else if (!targetHasValue)
				{
					target.Set(stats[i], sourceValue);
				}
			}
		}

		private void RemoveStats(StatLifetimeType lifetime)
		{
			var stats = new List<StatType>();
			foreach (StatType stat in values.Keys)
			{
				if (GetLifetime(stat) == lifetime)
				{
					stats.Add(stat);
				}
			}
			foreach (StatType stat in stats)
			{
				values.Remove(stat);
				deltas.Remove(stat);
			}
		}

		private void MarkChanged(StatType stat)
		{
			if (!IsMerging && GetLifetime(stat) == StatLifetimeType.Lifetime)
			{
				HasChanges = true;
			}
		}
	}
}
