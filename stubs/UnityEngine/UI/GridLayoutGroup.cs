// Stand-in for UnityEngine.UI (Unity is not on this machine): places children in a grid of equal cells.
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
	}
}
