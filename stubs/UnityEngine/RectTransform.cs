// Stand-in for UnityEngine (Unity is not on this machine): the rectangle of a UI element.
// No layout runs; the rect is worked out from anchors, size and the parent's rect (the screen at the top).
namespace UnityEngine
{
	/// <summary>A UI element's rectangle: anchors, pivot, size and position relative to its parent.</summary>
	public class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>Position of the pivot relative to the anchors (kept as the local x/y).</summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(this.localPosition.x, this.localPosition.y); }
			set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
		}

		public Vector2 offsetMin
		{
			get { return this.anchoredPosition - Vector2.Scale(this.sizeDelta, this.pivot); }
			set
			{
				Vector2 offset = value - this.offsetMin;
				this.sizeDelta -= offset;
				this.anchoredPosition += Vector2.Scale(offset, Vector2.one - this.pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return this.anchoredPosition + Vector2.Scale(this.sizeDelta, Vector2.one - this.pivot); }
			set
			{
				Vector2 offset = value - this.offsetMax;
				this.sizeDelta += offset;
				this.anchoredPosition += Vector2.Scale(offset, this.pivot);
			}
		}

		Vector2 ParentSize
		{
			get
			{
				RectTransform parentRect = this.parent as RectTransform;
				return parentRect != null ? parentRect.rect.size : new Vector2(Screen.width, Screen.height);
			}
		}

		/// <summary>The rectangle in local space, around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = this.sizeDelta + Vector2.Scale(this.anchorMax - this.anchorMin, this.ParentSize);
				return new Rect(-this.pivot.x * size.x, -this.pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 delta = this.sizeDelta;
			int i = (int)axis;
			delta[i] = size - this.ParentSize[i] * (this.anchorMax[i] - this.anchorMin[i]);
			this.sizeDelta = delta;
		}
	}
}
