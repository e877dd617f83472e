namespace Bellalin.Common.Models.Settings {
	using System;

	/// <summary>
	/// A rule that changes how a match plays. Each modifier is its own bit, so a set of them fits
	/// in one 32-bit mask (saved and unlocked as such); the values must not be renumbered.
	/// </summary>
	[Flags]
	public enum ConfigurationModifier : uint {
		None = 0,
		ShotBlockers = 1u << 0,
		FloatingBlockers = 1u << 1,
		Wildcards = 1u << 2,
		RepeatedColorLock = 1u << 3,
		Sprouts = 1u << 4,
		StaggeredBlockLock = 1u << 5,
		RowShift = 1u << 6,
		DoubleShot = 1u << 7,
		ColumnFlip = 1u << 8,
		SecondShotPassThrough = 1u << 9,
		NoRepeatedColumns3 = 1u << 10,
		ReducedMovement = 1u << 11,
		BeatTheClock = 1u << 12,
		TheZone = 1u << 13,
		Horde = 1u << 14,
		BadBreak = 1u << 15,
		Bingeing = 1u << 16,
		Chaos = 1u << 17,
		Feast = 1u << 18,
		Precision = 1u << 19,
		Shifter = 1u << 20,
		ThreeOfaKind = 1u << 21,
		TwoOfaKind = 1u << 22
	}
}
