// Stand-in for UnityEngine (Unity is not on this machine): the log. Messages go to
// Application.logMessageReceived, and to standard error only when Engine.Verbose is set
// (standard output belongs to the host's screen output).
using System;
namespace UnityEngine
{
	/// <summary>Writes to the log: raises Application.logMessageReceived, and prints to stderr if Engine.Verbose.</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Write(LogType.Log, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		static void Write(LogType type, string condition, string stackTrace)
		{
			if (Engine.Verbose)
			{
				Console.Error.WriteLine(type + ": " + condition + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
			}
			Application.RaiseLogMessage(condition, stackTrace, type);
		}
	}
}
