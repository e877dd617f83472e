/*
 * Holds three float components as a value type, with a shared zero vector, componentwise addition
 * and subtraction, and a text form such as (1, 2.5, 0).
 */
namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// A position, target or velocity in model space.
    /// </summary>
    public struct Vector3
    {
        /// <summary>
        /// Copying Zero copies the struct, so setting X on the copy leaves Zero unchanged.
        /// </summary>
        public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);

        public Vector3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public override string ToString()
        {
            // Uses the current culture, so 2.5 may print as 2,5 in some locales.
            return string.Format("({0}, {1}, {2})", this.X, this.Y, this.Z);
        }
    }
}
