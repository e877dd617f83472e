// Stand-in for UnityEngine (Unity is not on this machine): drawing components. Nothing is drawn; material and sorting
// are plain values that can be set and read back.
namespace UnityEngine
{
	/// <summary>Draws something: material and sorting only; its bounds are the object's place.</summary>
	public class Renderer : Component
	{
		Material materialValue;

		public bool enabled { get; set; } = true;

		public int sortingLayerID { get; set; }

		public int sortingOrder { get; set; }

		/// <summary>The renderer's own material (made on first use).</summary>
		public Material material
		{
			get { return this.materialValue ?? (this.materialValue = new Material()); }
			set { this.materialValue = value; }
		}

		/// <summary>World box: the object's position (sprite renderers: the sprite's bounds placed and scaled).</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(this.transform.position, Vector3.zero); }
		}
	}
}
