// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): called when the pointer is pressed on the object.
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
