// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): the marker of event handlers.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
