// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): called when the pointer enters the object.
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}
