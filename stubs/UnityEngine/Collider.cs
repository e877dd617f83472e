// Stand-in for UnityEngine (Unity is not on this machine): colliders. There is no physics; a collider keeps its
// switch and values.
namespace UnityEngine
{
	/// <summary>A shape for physics and mouse hits: its switch and trigger flag only.</summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }
	}
}
