// Stand-in for UnityEngine (Unity is not on this machine): a 2D vector.
using System;

namespace UnityEngine
{
	/// <summary>A 2D vector (also a point on screen or in a rect).</summary>
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0f, 0f); }
		}

		public static Vector2 one
		{
			get { return new Vector2(1f, 1f); }
		}

		public float this[int index]
		{
			// Any index other than 0 reads or writes y here, unlike Unity, which throws
			// IndexOutOfRangeException for indexes other than 0 and 1.
			get { return index == 0 ? this.x : this.y; }
			set
			{
				if (index == 0)
				{
					this.x = value;
				}
				else
				{
					this.y = value;
				}
			}
		}

		public float sqrMagnitude
		{
			get { return this.x * this.x + this.y * this.y; }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(this.sqrMagnitude); }
		}

		public static Vector2 Scale(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x * b.x, a.y * b.y);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.x, -a.y);
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator *(float d, Vector2 a)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator /(Vector2 a, float d)
		{
			return new Vector2(a.x / d, a.y / d);
		}

		public static bool operator ==(Vector2 a, Vector2 b)
		{
			return (a - b).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !(a == b);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}

		public bool Equals(Vector2 other)
		{
			return this.x.Equals(other.x) && this.y.Equals(other.y);
		}

		public override bool Equals(object other)
		{
			return other is Vector2 v && this.Equals(v);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(this.x, this.y);
		}

		public override string ToString()
		{
			return "(" + this.x.ToString("F1") + ", " + this.y.ToString("F1") + ")";
		}
	}
}
