// Stand-in for UnityEngine (Unity is not on this machine): a 2D rectangle.
namespace UnityEngine
{
	/// <summary>An axis-aligned rectangle given by its lower-left corner and size.</summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public float xMin
		{
			get { return this.x; }
		}

		public float yMin
		{
			get { return this.y; }
		}

		public float xMax
		{
			get { return this.x + this.width; }
		}

		public float yMax
		{
			get { return this.y + this.height; }
		}

		public Vector2 size
		{
			get { return new Vector2(this.width, this.height); }
		}

		public Vector2 center
		{
			get { return new Vector2(this.x + this.width / 2f, this.y + this.height / 2f); }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
		}

		public bool Contains(Vector3 point)
		{
			return this.Contains(new Vector2(point.x, point.y));
		}

		/// <summary>Contains, also for a rect with negative width or height when allowInverse is set.</summary>
		public bool Contains(Vector3 point, bool allowInverse)
		{
			if (!allowInverse)
			{
				return this.Contains(point);
			}
			bool inX = this.width < 0f ? point.x <= this.xMin && point.x > this.xMax : point.x >= this.xMin && point.x < this.xMax;
			bool inY = this.height < 0f ? point.y <= this.yMin && point.y > this.yMax : point.y >= this.yMin && point.y < this.yMax;
			return inX && inY;
		}

		public override string ToString()
		{
			return "(x:" + this.x + ", y:" + this.y + ", width:" + this.width + ", height:" + this.height + ")";
		}
	}
}
