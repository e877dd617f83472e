namespace Bellalin.Unity.Assets.Particles
{
	/// <summary>
	/// Turns model vectors into Unity vectors
	/// </summary>
	public static class VectorExtensions
	{
		public static UnityEngine.Vector3 ToUnityVector(this Bellalin.Common.Models.Utilities.Vector3 vector)
		{
			return new UnityEngine.Vector3(vector.X, vector.Y, vector.Z);
		}
	}
}
