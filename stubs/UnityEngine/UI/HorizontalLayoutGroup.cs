// Stand-in for UnityEngine.UI (Unity is not on this machine): places children in a row.
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
