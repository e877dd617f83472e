// Stand-in for UnityEngine.UI (Unity is not on this machine): the sizes an element asks of its layout
// group. Layout is not computed here; the values are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		/// <summary>-1 when not set, as in Unity.</summary>
		public float preferredWidth { get; set; } = -1;

		/// <summary>-1 when not set, as in Unity.</summary>
		public float preferredHeight { get; set; } = -1;
	}
}
