// Stand-in for UnityEngine.UI (Unity is not on this machine): the base of clickable UI controls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		/// <summary>How the control shows its states; nothing is drawn here, so it is only kept.</summary>
		public Transition transition { get; set; } = Transition.ColorTint;

		public enum Transition
		{
			None,
			ColorTint,
		}
	}
}
