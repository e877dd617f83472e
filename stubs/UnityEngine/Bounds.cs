// Stand-in for UnityEngine (Unity is not on this machine): an axis-aligned box.
namespace UnityEngine
{
	/// <summary>An axis-aligned box given by its center and size.</summary>
	public struct Bounds
	{
		public Vector3 center;
		Vector3 extentsValue;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.extentsValue = size * 0.5f;
		}

		public Vector3 extents
		{
			get { return this.extentsValue; }
			set { this.extentsValue = value; }
		}

		public Vector3 size
		{
			get { return this.extentsValue * 2f; }
			set { this.extentsValue = value * 0.5f; }
		}

		/// <summary>
		/// Read-only in this stub, unlike Unity, where min and max can also be set (setting one
		/// keeps the other, through SetMinMax).
		/// </summary>
		public Vector3 min
		{
			get { return this.center - this.extentsValue; }
		}

		public Vector3 max
		{
			get { return this.center + this.extentsValue; }
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			this.extentsValue = (max - min) * 0.5f;
			this.center = min + this.extentsValue;
		}

		/// <summary>Grows the box to hold another.</summary>
		public void Encapsulate(Bounds bounds)
		{
			Vector3 a = this.min;
			Vector3 b = this.max;
			Vector3 c = bounds.min;
			Vector3 d = bounds.max;
			this.SetMinMax(
				new Vector3(Mathf.Min(a.x, c.x), Mathf.Min(a.y, c.y), Mathf.Min(a.z, c.z)),
				new Vector3(Mathf.Max(b.x, d.x), Mathf.Max(b.y, d.y), Mathf.Max(b.z, d.z)));
		}

		public bool Contains(Vector3 point)
		{
			Vector3 a = this.min;
			Vector3 b = this.max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}
	}
}
