// Stand-in for UnityEngine.EventSystems (Unity is not on this machine): the base of the UI components.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}
