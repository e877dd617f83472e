// Stand-in for UnityEngine (Unity is not on this machine): the mouse cursor; visibility is a plain value.
namespace UnityEngine
{
	/// <summary>The mouse cursor: visibility is a plain value.</summary>
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
