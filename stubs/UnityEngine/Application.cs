// Stand-in for UnityEngine (Unity is not on this machine): the running application. Folders, language
// and the quit flag come from Engine; the host builds the objects of a level the game loads
// (Engine.LevelLoader).
namespace UnityEngine
{
	/// <summary>The running application: data folders, language, log event, quit and level loading.</summary>
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every Debug.Log* message.</summary>
		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get { return Engine.PersistentDataPath; }
		}

		public static string temporaryCachePath
		{
			get { return Engine.TemporaryCachePath; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return Engine.SystemLanguage; }
		}

		/// <summary>Asks to close: sets Engine.QuitRequested, which the host reads.</summary>
		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		/// <summary>At the end of the frame Engine.LevelLoader builds the level and the operation is done.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			return Engine.RequestLevel(index);
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}

		internal static void ClearLogHandlers()
		{
			logMessageReceived = null;
		}
	}
}
