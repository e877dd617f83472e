/*
 * Holds the tuning values for one computer player profile: timing floats, probabilities, behaviour
 * flags, jagged weight tables, a distance multiplier and a name. A single constructor takes every
 * value in a fixed order and copies each one, unchanged and unchecked, into the property of
 * matching name. All properties keep public setters, so any holder of the instance can change a
 * value later. Other code holding the same instance then sees the new value.
 */
namespace Bellalin.Common.Models.Settings {
	public sealed class AISettings {
		/// <summary>
		/// Parameter order is the contract with callers: positional calls break or silently swap
		/// values if parameters are reordered, so a new setting needs a parameter here, an
		/// assignment below and a property, plus matching changes at every call site.
		/// </summary>
		public AISettings(float roundStartTime, float postMoveTime, float postFireTime, float postBadMatchTime, float postGoodMatchTime, float postGoodMatchTimeForPuzzle,
			float postGoodBlockTimeForPuzzle, float delayChance, float minDelayTime, float maxDelayTime, float firstRandomMovementProbability, float secondaryRandomMovementProbability, bool knowsHowToSnap, bool resetWhenPuzzleImpossible, bool resetWhenPuzzleHasNoSetOfThreeOnSurface,
			float[][] aboveBlockDifferentWeight, float[][] secondShotPassThroughGapWeight, float[][] countdownBlockerSameColorInColumnWeight, float[][] gappedColumnWeight,
			float[][] sproutsWellWeightForFirstShot, float[][] sproutsNonwellWeightForNextShots, float[][] staggeredBlockLockAboveBlockSameWeight, float[][] shootThroughFloatingBlockerWeight,
			float[][] columnContainingOnlyOneColorWeight, float[][] repeatedColorLockColorProportionWeight, float[][] allBlocksOfOneColorAlongBottomWeight, float[][] wildcardPriorityWeight2Colors,
			float[][] wildcardPriorityWeight3Colors, float[][] wildcardPriorityWeight4Colors, float[][] rowShiftingRowPriorityWeight, float[][] staggeredBlockLockMajorityBlockWeight,
			float[][] numberOfColorGapsWeight, float[][] colorCumulativeDifferentialWeight, float[][] shotBlockerColumnAvoidenceWeight, float shipTravelDistanceReductionMultiplier, string name) {
			// No null, range or sign checks happen anywhere in this constructor; a negative time
			// or a probability above 1 is stored exactly as passed.
			this.RoundStartTime = roundStartTime;
			this.PostMoveTime = postMoveTime;
			this.PostFireTime = postFireTime;
			this.PostBadMatchTime = postBadMatchTime;
			this.PostGoodMatchTime = postGoodMatchTime;
			this.PostGoodMatchTimeForPuzzle = postGoodMatchTimeForPuzzle;

			this.PostGoodBlockTimeForPuzzle = postGoodBlockTimeForPuzzle;
			// MinDelayTime and MaxDelayTime are stored independently, so nothing here keeps min at
			// or below max; code that reads them has to cope with either order.
			this.DelayChance = delayChance;
			this.MinDelayTime = minDelayTime;
			this.MaxDelayTime = maxDelayTime;

			this.FirstRandomMovementProbability = firstRandomMovementProbability;
			this.SecondaryRandomMovementProbability = secondaryRandomMovementProbability;
			// The three flags default to nothing special here; each simply takes the bool passed
			// in, with no derived or implied values.
			this.KnowsHowToSnap = knowsHowToSnap;
			this.ResetWhenPuzzleImpossible = resetWhenPuzzleImpossible;
			this.ResetWhenPuzzleHasNoSetOfThreeOnSurface = resetWhenPuzzleHasNoSetOfThreeOnSurface;

			// Each weight table is a jagged float[][] stored by reference, not copied, so the
			// caller and this instance share the same arrays: writing into an inner row after
			// construction is seen through the property too. Inner rows may have different
			// lengths, and a null table or a null row is accepted as is.
			this.AboveBlockDifferentWeight = aboveBlockDifferentWeight;
			this.SecondShotPassThroughGapWeight = secondShotPassThroughGapWeight;
			this.CountdownBlockerSameColorInColumnWeight = countdownBlockerSameColorInColumnWeight;
			this.GappedColumnWeight = gappedColumnWeight;
			this.SproutsWellWeightForFirstShot = sproutsWellWeightForFirstShot;
			this.SproutsNonwellWeightForNextShots = sproutsNonwellWeightForNextShots;
			this.StaggeredBlockLockAboveBlockSameWeight = staggeredBlockLockAboveBlockSameWeight;
			this.ShootThroughFloatingBlockerWeight = shootThroughFloatingBlockerWeight;
			this.ColumnContainingOnlyOneColorWeight = columnContainingOnlyOneColorWeight;
			this.RepeatedColorLockColorProportionWeight = repeatedColorLockColorProportionWeight;
			this.AllBlocksOfOneColorAlongBottomWeight = allBlocksOfOneColorAlongBottomWeight;
			this.WildcardPriorityWeight2Colors = wildcardPriorityWeight2Colors;
			this.WildcardPriorityWeight3Colors = wildcardPriorityWeight3Colors;
			this.WildcardPriorityWeight4Colors = wildcardPriorityWeight4Colors;
			this.RowShiftingRowPriorityWeight = rowShiftingRowPriorityWeight;
			this.StaggeredBlockLockMajorityBlockWeight = staggeredBlockLockMajorityBlockWeight;
			this.NumberOfColorGapsWeight = numberOfColorGapsWeight;
			this.ColorCumulativeDifferentialWeight = colorCumulativeDifferentialWeight;
			this.ShotBlockerColumnAvoidenceWeight = shotBlockerColumnAvoidenceWeight;
			// A plain float copied unchanged, like the timings; no clamping to any range is
			// applied.
			this.ShipTravelDistanceReductionMultiplier = shipTravelDistanceReductionMultiplier;
			// Name is stored as given, including null or an empty string.
			this.Name = name;
		}

		/// <summary>
		/// Setters are public, so these values can be adjusted after construction without building
		/// a new instance.
		/// </summary>
		public float RoundStartTime { get; set; }
		public float PostMoveTime { get; set; }
		public float PostFireTime { get; set; }
		public float PostBadMatchTime { get; set; }
		public float PostGoodMatchTime { get; set; }
		public float PostGoodMatchTimeForPuzzle { get; set; }

		public float PostGoodBlockTimeForPuzzle { get; set; }
		public float DelayChance { get; set; }
		public float MinDelayTime { get; set; }
		public float MaxDelayTime { get; set; }

		public float FirstRandomMovementProbability { get; set; }
		public float SecondaryRandomMovementProbability { get; set; }
		public bool KnowsHowToSnap { get; set; }
		public bool ResetWhenPuzzleImpossible { get; set; }
		public bool ResetWhenPuzzleHasNoSetOfThreeOnSurface { get; set; }

		/// <summary>
		/// The getter returns the live array, not a copy; the setter replaces the whole table
		/// reference and leaves the old array untouched.
		/// </summary>
		public float[][] AboveBlockDifferentWeight { get; set; }
		public float[][] SecondShotPassThroughGapWeight { get; set; }
		public float[][] CountdownBlockerSameColorInColumnWeight { get; set; }
		public float[][] GappedColumnWeight { get; set; }
		public float[][] SproutsWellWeightForFirstShot { get; set; }
		public float[][] SproutsNonwellWeightForNextShots { get; set; }
		public float[][] StaggeredBlockLockAboveBlockSameWeight { get; set; }
		public float[][] ShootThroughFloatingBlockerWeight { get; set; }
		public float[][] ColumnContainingOnlyOneColorWeight { get; set; }
		public float[][] RepeatedColorLockColorProportionWeight { get; set; }
		public float[][] AllBlocksOfOneColorAlongBottomWeight { get; set; }
		public float[][] WildcardPriorityWeight2Colors { get; set; }
		public float[][] WildcardPriorityWeight3Colors { get; set; }
		public float[][] WildcardPriorityWeight4Colors { get; set; }
		public float[][] RowShiftingRowPriorityWeight { get; set; }
		public float[][] StaggeredBlockLockMajorityBlockWeight { get; set; }
		public float[][] NumberOfColorGapsWeight { get; set; }
		public float[][] ColorCumulativeDifferentialWeight { get; set; }
		public float[][] ShotBlockerColumnAvoidenceWeight { get; set; }
		public float ShipTravelDistanceReductionMultiplier { get; set; }
		public string Name { get; set; }
	}
}
