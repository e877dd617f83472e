// Stand-in for UnityEngine (Unity is not on this machine): keyboard keys (the ones the game names, Unity's numbers).
namespace UnityEngine
{
	/// <summary>A keyboard key.</summary>
	public enum KeyCode
	{
		None = 0,
		C = 99,
		Q = 113
	}
}
