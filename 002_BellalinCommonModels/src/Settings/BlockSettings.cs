/*
 * Holds five block animation timings, set once by the constructor and writable afterwards through
 * public setters.
 */
namespace Bellalin.Common.Models.Settings {
	public sealed class BlockSettings {
		public const float DefaultMovementTime = 0.1f;

		public BlockSettings(float movementTime, float destructionTime, float disperseTime, float collectionTime) {
			this.DisperseTime = disperseTime;
			this.MovementTime = movementTime;
			this.DestructionTime = destructionTime;
			this.CollectionTime = collectionTime;
			// FallTime has no parameter of its own: it starts equal to movementTime, so passing
			// 0.1 gives both properties 0.1, and the two can differ only after a later set.
			this.FallTime = movementTime;
		}

		public float MovementTime { get; set; }
		public float DestructionTime { get; set; }

		public float DisperseTime { get; set; }
		public float CollectionTime { get; set; }
		public float FallTime { get; set; }
	}
}
