// Stand-in for UnityEngine (Unity is not on this machine): a material; its colour is a plain value.
namespace UnityEngine
{
	/// <summary>A material: its colour only.</summary>
	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}
}
