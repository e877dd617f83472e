// Stand-in for UnityEngine (Unity is not on this machine): an RGBA colour.
using System;

namespace UnityEngine
{
	/// <summary>An RGBA colour with components from 0 to 1.</summary>
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f, 1f); }
		}

		public static Color black
		{
			get { return new Color(0f, 0f, 0f, 1f); }
		}

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator *(Color c, float d)
		{
			return new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		}

		/// <summary>
		/// == here needs all four floats to match exactly in this stub, unlike Unity, whose == also
		/// counts colours as equal when they differ by a tiny tolerance.
		/// </summary>
		public static bool operator ==(Color a, Color b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Color a, Color b)
		{
			return !a.Equals(b);
		}

		public bool Equals(Color other)
		{
			return this.r == other.r && this.g == other.g && this.b == other.b && this.a == other.a;
		}

		public override bool Equals(object other)
		{
			return other is Color c && this.Equals(c);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(this.r, this.g, this.b, this.a);
		}

		public override string ToString()
		{
			return "RGBA(" + this.r.ToString("F3") + ", " + this.g.ToString("F3") + ", " + this.b.ToString("F3") + ", " + this.a.ToString("F3") + ")";
		}
	}
}
