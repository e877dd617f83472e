// Stand-in for UnityEngine (Unity is not on this machine): padding around a rectangle.
namespace UnityEngine
{
	/// <summary>Left, right, top and bottom padding in pixels.</summary>
	public class RectOffset
	{
		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int left { get; set; }

		public int right { get; set; }

		public int top { get; set; }

		public int bottom { get; set; }

		public int horizontal
		{
			get { return this.left + this.right; }
		}

		public int vertical
		{
			get { return this.top + this.bottom; }
		}
	}
}
