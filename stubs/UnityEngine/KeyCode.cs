// Stand-in for UnityEngine (Unity is not on this machine): keyboard keys (the ones the game names, Unity's numbers).
namespace UnityEngine
{
	/// <summary>A keyboard key.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		C = 99,
		Q = 113,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		PageUp = 280,
		PageDown = 281,
		RightShift = 303,
		LeftShift = 304
	}
}
