// Stand-in for UnityEngine (Unity is not on this machine): object layers by name.
using System;
namespace UnityEngine
{
	/// <summary>Object layers: Unity's built-in ones, and one number per other name.</summary>
	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(builtIn, layerName);
			return i >= 0 && layerName.Length > 0 ? i : 8 + (int)((uint)SortingLayer.StableHash(layerName) % 24);
		}
	}
}
