// Stand-in for UnityEngine (Unity is not on this machine): the root of a UI. Nothing is drawn or laid out; the values
// are kept to be read back.
namespace UnityEngine
{
	/// <summary>The root of a UI: sorting and camera are plain values.</summary>
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }

		public int sortingLayerID { get; set; }

		public Camera worldCamera { get; set; }
	}
}
