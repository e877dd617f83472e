// Stand-in for UnityEngine (Unity is not on this machine): helpers for UI rectangles.
namespace UnityEngine
{
	/// <summary>Helpers for UI rectangles.</summary>
	public static class RectTransformUtility
	{
		/// <summary>Screen pixels of a world point as seen by the camera (null: the point's x/y as they are, as for an overlay canvas).</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
	}
}
