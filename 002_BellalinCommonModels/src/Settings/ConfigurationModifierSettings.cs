namespace Bellalin.Common.Models.Settings {
	using System;
	using System.Collections.Generic;
	using Bellalin.Common.Models.Utilities;

	/// <summary>
	/// Which modifiers a match plays with. Each modifier has an availability: Enabled modifiers
	/// are on; Random ones are candidates that UpdateToRandom turns on (Active) or leaves off;
	/// Locked ones cannot be used. SetMinMaxRanges bounds how many a random draw picks.
	/// </summary>
	public class ConfigurationModifierSettings {
		/// <summary>The modifiers a player can unlock and choose, in unlock order.</summary>
		public static readonly ConfigurationModifier[] UnlockableModifiers = {
			ConfigurationModifier.ShotBlockers,
			ConfigurationModifier.FloatingBlockers,
			ConfigurationModifier.Wildcards,
			ConfigurationModifier.RepeatedColorLock,
			ConfigurationModifier.Sprouts,
			ConfigurationModifier.StaggeredBlockLock,
			ConfigurationModifier.RowShift,
			ConfigurationModifier.DoubleShot,
			ConfigurationModifier.ColumnFlip,
			ConfigurationModifier.SecondShotPassThrough,
			ConfigurationModifier.NoRepeatedColumns3
		};

		private readonly Dictionary<ConfigurationModifier, ConfigurationModifierAvailability> availabilities =
			new Dictionary<ConfigurationModifier, ConfigurationModifierAvailability>();

		public ConfigurationModifierSettings(params ConfigurationModifier[] enabledModifiers) {
			foreach (var modifier in enabledModifiers) {
				this.SetModifier(modifier, ConfigurationModifierAvailability.Enabled);
			}
		}

		/// <summary>The fewest and most modifiers a random draw picks.</summary>
		public int MinimumModifierCount { get; private set; }
		public int MaximumModifierCount { get; private set; }

		/// <summary>The fewest and most props (board pieces such as blockers) a random draw picks.</summary>
		public int MinimumPropCount { get; private set; }
		public int MaximumPropCount { get; private set; }

		/// <summary>The fewest and most modifiers and props together; 0 as the maximum means no draw was set up.</summary>
		public int MinimumTotalPropAndModifierCount { get; private set; }
		public int MaximumTotalPropAndModifierCount { get; private set; }

		/// <summary>The match plays the modifier of the day instead of a random draw.</summary>
		public bool IsDailyModifierEnabled { get; set; }

		/// <summary>The modifiers that are on, as one flag set (saved in 32 bits).</summary>
		public ConfigurationModifier EnabledModifiers {
			get {
				var result = ConfigurationModifier.None;
				foreach (var pair in this.availabilities) {
					if (IsOn(pair.Value)) {
						result |= pair.Key;
					}
				}

				return result;
			}
		}

		public ConfigurationModifierAvailability GetModifier(ConfigurationModifier modifier) {
			ConfigurationModifierAvailability availability;
			return this.availabilities.TryGetValue(modifier, out availability) ? availability : ConfigurationModifierAvailability.Available;
		}

		public void SetModifier(ConfigurationModifier modifier, ConfigurationModifierAvailability availability) {
			if (modifier == ConfigurationModifier.None) {
				return;
			}

			this.availabilities[modifier] = availability;
		}

		public bool HasModifierEnabled(ConfigurationModifier modifier) {
			return IsOn(this.GetModifier(modifier));
		}

		public bool HasAnyModifierEnabled() {
			return this.EnabledModifiers != ConfigurationModifier.None;
		}

		/// <summary>
		/// Turns on exactly the modifiers in the flag set; the others that were on are turned off.
		/// </summary>
		public void SetEnabledModifiers(ConfigurationModifier modifiers) {
			foreach (ConfigurationModifier modifier in Enum.GetValues(typeof(ConfigurationModifier))) {
				if (modifier == ConfigurationModifier.None) {
					continue;
				}

				if ((modifiers & modifier) != ConfigurationModifier.None) {
					this.SetModifier(modifier, ConfigurationModifierAvailability.Enabled);
				}
				else if (this.HasModifierEnabled(modifier)) {
					this.SetModifier(modifier, ConfigurationModifierAvailability.Available);
				}
			}
		}

		/// <summary>
		/// Sets the three min/max pairs: modifiers, props, and both together.
		/// </summary>
		public void SetMinMaxRanges(int minimumModifierCount, int maximumModifierCount, int minimumPropCount, int maximumPropCount, int minimumTotalCount, int maximumTotalCount) {
			this.MinimumModifierCount = minimumModifierCount;
			this.MaximumModifierCount = maximumModifierCount;
			this.MinimumPropCount = minimumPropCount;
			this.MaximumPropCount = maximumPropCount;
			this.MinimumTotalPropAndModifierCount = minimumTotalCount;
			this.MaximumTotalPropAndModifierCount = maximumTotalCount;
		}

		/// <summary>
		/// Draws the modifiers marked Random: a count between the total minimum and maximum (no
		/// more than there are candidates), then that many distinct candidates, which become
		/// Active; the other candidates are off for this match.
		/// </summary>
		public void UpdateToRandom(IRandomHelper random) {
			var candidates = new List<ConfigurationModifier>();
			foreach (var pair in this.availabilities) {
				if (pair.Value == ConfigurationModifierAvailability.Random || pair.Value == ConfigurationModifierAvailability.Active) {
					candidates.Add(pair.Key);
				}
			}

			if (candidates.Count == 0) {
				return;
			}

			// Dictionary order is not fixed; sorting keeps machines that share a seed in step.
			candidates.Sort();
			foreach (var modifier in candidates) {
				this.availabilities[modifier] = ConfigurationModifierAvailability.Random;
			}

			int maximum = Math.Min(this.MaximumTotalPropAndModifierCount, candidates.Count);
			int minimum = Math.Min(this.MinimumTotalPropAndModifierCount, maximum);
			int count = minimum + random.Next(maximum - minimum + 1);
			for (int i = 0; i < count; i++) {
				int index = random.Next(candidates.Count);
				this.availabilities[candidates[index]] = ConfigurationModifierAvailability.Active;
				candidates.RemoveAt(index);
			}
		}

		/// <summary>
		/// Turns on the modifier of the day alone: the unlockable modifiers take turns, one per
		/// calendar day (UTC), the same on every machine.
		/// </summary>
		public void UpdateToDailyModifier() {
			this.TurnOffAllModifiersAndProps();
			int day = (int)(DateTime.UtcNow.Date - new DateTime(2000, 1, 1)).TotalDays;
			this.SetModifier(UnlockableModifiers[day % UnlockableModifiers.Length], ConfigurationModifierAvailability.Enabled);
		}

		/// <summary>
		/// Marks the unlockable modifiers whose bit is not in the unlocked set as Locked.
		/// </summary>
		public void DisableLockedModifiers(uint unlockedModifiers) {
			foreach (var modifier in UnlockableModifiers) {
				if (((uint)modifier & unlockedModifiers) == 0) {
					this.SetModifier(modifier, ConfigurationModifierAvailability.Locked);
				}
			}
		}

		/// <summary>
		/// Turns every modifier off (Available), including the random candidates.
		/// </summary>
		public void TurnOffAllModifiersAndProps() {
			foreach (var modifier in new List<ConfigurationModifier>(this.availabilities.Keys)) {
				this.availabilities[modifier] = ConfigurationModifierAvailability.Available;
			}
		}

		/// <summary>
		/// How many solving shots a board plays in advance to make a puzzle easier: one block for
		/// SingleCell, two for AdjacentPieceOnly, three (a whole answer) for PuzzleAndAnswerPairs,
		/// twice as many when DoubleShot removes two blocks a shot; none for the other kinds.
		/// </summary>
		public int GetNumberOfBlocksToRemoveForRubberBanding(RubberBandingType rubberBandingType) {
			int count;
			switch (rubberBandingType) {
				case RubberBandingType.SingleCell:
					count = 1;
					break;
				case RubberBandingType.AdjacentPieceOnly:
					count = 2;
					break;
				case RubberBandingType.PuzzleAndAnswerPairs:
					count = 3;
					break;
				default:
					return 0;
			}

			return this.HasModifierEnabled(ConfigurationModifier.DoubleShot) ? count * 2 : count;
		}

		/// <summary>
		/// Copies another set's availabilities, ranges and daily flag.
		/// </summary>
		public void UpdateTo(ConfigurationModifierSettings other) {
			this.availabilities.Clear();
			foreach (var pair in other.availabilities) {
				this.availabilities[pair.Key] = pair.Value;
			}

			this.SetMinMaxRanges(other.MinimumModifierCount, other.MaximumModifierCount, other.MinimumPropCount, other.MaximumPropCount, other.MinimumTotalPropAndModifierCount, other.MaximumTotalPropAndModifierCount);
			this.IsDailyModifierEnabled = other.IsDailyModifierEnabled;
		}

		public override bool Equals(object obj) {
			var other = obj as ConfigurationModifierSettings;
			if (other == null || other.IsDailyModifierEnabled != this.IsDailyModifierEnabled) {
				return false;
			}

			foreach (ConfigurationModifier modifier in Enum.GetValues(typeof(ConfigurationModifier))) {
				if (this.GetModifier(modifier) != other.GetModifier(modifier)) {
					return false;
				}
			}

			return true;
		}

		public override int GetHashCode() {
			return (int)this.EnabledModifiers;
		}

		private static bool IsOn(ConfigurationModifierAvailability availability) {
			return availability == ConfigurationModifierAvailability.Enabled || availability == ConfigurationModifierAvailability.Active;
		}
	}
}
