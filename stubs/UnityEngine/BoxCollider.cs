// Stand-in for UnityEngine (Unity is not on this machine): a box collider; there is no physics, values are kept.
namespace UnityEngine
{
	/// <summary>A box collider.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}
}
