// Stand-in for UnityEngine (Unity is not on this machine): an editor hint; no effect here.
using System;
namespace UnityEngine
{
	/// <summary>Run in the editor too (editor only).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
