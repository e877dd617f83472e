// Stand-in for UnityEngine.UI (Unity is not on this machine): places children in a column.
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
