// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): one pointer event, handed to
// the pointer handlers of the objects it reaches; a handler that uses it tells the others it is taken.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		/// <summary>True once a handler has used the event.</summary>
		public bool used { get; private set; }

		public void Use()
		{
			this.used = true;
		}
	}
}
