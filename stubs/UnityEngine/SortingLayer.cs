// Stand-in for UnityEngine (Unity is not on this machine): sorting layers for drawing order, by name.
namespace UnityEngine
{
	/// <summary>Sorting layers for drawing order: a stable id per layer name.</summary>
	public struct SortingLayer
	{
		public static int NameToID(string name)
		{
			return name == "Default" ? 0 : StableHash(name);
		}

		internal static int StableHash(string name)
		{
			int hash = 17;
			foreach (char c in name)
			{
				hash = hash * 31 + c;
			}
			return hash;
		}
	}
}
