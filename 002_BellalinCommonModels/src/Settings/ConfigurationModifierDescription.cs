namespace Bellalin.Common.Models.Settings {
	using System.Collections.Generic;
	using Bellalin.Common.Models.Resources;

	/// <summary>
	/// The text naming the modifiers that are on: a single modifier's own name, or the active
	/// modifiers text with each name as an argument; empty when none is on.
	/// </summary>
	public sealed class ConfigurationModifierDescription : IStringDescription {
		public ConfigurationModifierDescription(ConfigurationModifierSettings configurationModifierSettings) {
			var names = new List<object>();
			foreach (var modifier in ModifiersToUse) {
				if (configurationModifierSettings.HasModifierEnabled(modifier)) {
					names.Add(GetDisplayString(modifier));
				}
			}

			if (names.Count == 0) {
				this.StringId = StringId.Empty;
				this.Arguments = new object[0];
			}
			else if (names.Count == 1) {
				this.StringId = (StringId)names[0];
				this.Arguments = new object[0];
			}
			else {
				this.StringId = StringId.ActiveModifiers;
				this.Arguments = names.ToArray();
			}
		}

		/// <summary>The modifiers this game plays with, in unlock order.</summary>
		public static ConfigurationModifier[] ModifiersToUse {
			get { return ConfigurationModifierSettings.UnlockableModifiers; }
		}

		public StringId StringId { get; private set; }

		public object[] Arguments { get; private set; }

		/// <summary>Set when the modifiers changed, until a view has redrawn them.</summary>
		public bool IsDirty { get; set; }

		/// <summary>
		/// The name of a modifier; Empty for None and for modifiers of other modes.
		/// </summary>
		public static StringId GetDisplayString(ConfigurationModifier modifier) {
			switch (modifier) {
				case ConfigurationModifier.ShotBlockers:
					return StringId.ConfigurationModifierShotBlockers;
				case ConfigurationModifier.FloatingBlockers:
					return StringId.ConfigurationModifierTogglingBlockers;
				case ConfigurationModifier.Wildcards:
					return StringId.ConfigurationModifierWildcards;
				case ConfigurationModifier.RepeatedColorLock:
					return StringId.ConfigurationModifierRepeatedColorLock;
				case ConfigurationModifier.Sprouts:
					return StringId.ConfigurationModifierSprouts;
				case ConfigurationModifier.StaggeredBlockLock:
					return StringId.ConfigurationModifierStaggeredBlockLock;
				case ConfigurationModifier.RowShift:
					return StringId.ConfigurationModifierRowShift;
				case ConfigurationModifier.DoubleShot:
					return StringId.ConfigurationModifierDoubleShot;
				case ConfigurationModifier.ColumnFlip:
					return StringId.ConfigurationModifierColumnFlip;
				case ConfigurationModifier.SecondShotPassThrough:
					return StringId.ConfigurationModifierSecondShotPassThrough;
				case ConfigurationModifier.NoRepeatedColumns3:
					return StringId.ConfigurationModifierNoRepeatedColumns3;
				default:
					return StringId.Empty;
			}
		}
	}
}
