// Stand-in for UnityEngine.UI (Unity is not on this machine): the base of the layout groups. Layout is
// not computed here; the settings are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}
}
