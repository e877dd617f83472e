// Stand-in for UnityEngine (Unity is not on this machine): facts about the device.
using System;
namespace UnityEngine
{
	/// <summary>Facts about the device.</summary>
	public static class SystemInfo
	{
		/// <summary>A stable id for this machine and user.</summary>
		public static string deviceUniqueIdentifier
		{
			get { return Environment.MachineName + "-" + Environment.UserName; }
		}

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}
}
