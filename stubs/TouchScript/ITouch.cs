// Stand-in for TouchScript (not on this machine): one touch point.
using UnityEngine;

namespace TouchScript
{
	public interface ITouch
	{
		/// <summary>Unique id of the touch while it lasts.</summary>
		int Id { get; }

		/// <summary>Screen position in pixels.</summary>
		Vector2 Position { get; }
	}
}
