// Stand-in for UnityEngine (Unity is not on this machine): an editor menu hint; no effect here.
using System;
namespace UnityEngine
{
	/// <summary>Place in the editor's Add Component menu (editor only).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
