// Stand-in for UnityEngine (Unity is not on this machine): the kind of a log message.
using System;
namespace UnityEngine
{
	/// <summary>Kind of a log message.</summary>
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
