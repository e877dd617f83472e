namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// A position or offset in model space (Y grows downward).
    /// </summary>
    public struct Vector2
    {
        public static readonly Vector2 Zero = new Vector2(0f, 0f);

        public Vector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>
        /// Gets the length of the vector
        /// </summary>
        public float Length
        {
            get { return (float)System.Math.Sqrt(this.X * this.X + this.Y * this.Y); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", this.X, this.Y);
        }
    }
}
