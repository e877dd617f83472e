// Stand-in for UnityEngine (Unity is not on this machine): draws a UI element; its alpha is a plain value.
namespace UnityEngine
{
	/// <summary>Draws a UI element: its alpha is a plain value.</summary>
	[RequireComponent(typeof(RectTransform))]
	public sealed class CanvasRenderer : Component
	{
		float alpha = 1f;

		public void SetAlpha(float alpha)
		{
			this.alpha = alpha;
		}

		public float GetAlpha()
		{
			return this.alpha;
		}
	}
}
