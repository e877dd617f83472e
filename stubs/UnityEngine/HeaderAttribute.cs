// Stand-in for UnityEngine (Unity is not on this machine): an inspector heading; no effect here.
using System;
namespace UnityEngine
{
	/// <summary>Inspector heading (editor only).</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}
}
