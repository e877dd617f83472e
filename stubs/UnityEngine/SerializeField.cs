// Stand-in for UnityEngine (Unity is not on this machine): marks a non-public field as serialized (Instantiate copies it; empty ones get placeholders).
using System;
namespace UnityEngine
{
	/// <summary>A non-public field that Unity serializes.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
