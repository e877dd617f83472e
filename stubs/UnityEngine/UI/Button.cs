// Stand-in for UnityEngine.UI (Unity is not on this machine): a button; a click (made by the host,
// e.g. its "click" command) invokes onClick.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		ButtonClickedEvent clickEvent;
		int clickEventOwner;

		/// <summary>
		/// Called on a click. Unity does not copy listeners added at run time to an Instantiate copy,
		/// so a copied button (whose fields were copied) gets an event of its own.
		/// </summary>
		public ButtonClickedEvent onClick
		{
			get
			{
				if (this.clickEventOwner != this.GetInstanceID())
				{
					this.clickEvent = new ButtonClickedEvent();
					this.clickEventOwner = this.GetInstanceID();
				}

				return this.clickEvent;
			}
			set
			{
				this.clickEvent = value;
				this.clickEventOwner = this.GetInstanceID();
			}
		}

		public class ButtonClickedEvent : UnityEvent
		{
		}
	}
}
