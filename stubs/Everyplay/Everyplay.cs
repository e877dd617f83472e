// Stand-in for the Everyplay SDK (not on this machine): a service with no recording support, so
// nothing is ever recorded, paused or shared.
public static class Everyplay
{
	/// <summary>False: Everyplay does not run on this machine.</summary>
	public static bool IsSupported()
	{
		return false;
	}

	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static bool IsReadyForRecording()
	{
		return false;
	}

	/// <summary>False: no recording is ever started.</summary>
	public static bool IsRecording()
	{
		return false;
	}

	public static bool IsPaused()
	{
		return false;
	}

	/// <summary>Records nothing: recording is not supported.</summary>
	public static void StartRecording()
	{
	}

	public static void StopRecording()
	{
	}

	public static void PauseRecording()
	{
	}

	public static void ResumeRecording()
	{
	}

	/// <summary>Ignored: there is no recording to attach metadata to.</summary>
	public static void SetMetadata(string key, object val)
	{
	}

	/// <summary>Shows nothing: there is no recording to share.</summary>
	public static void ShowSharingModal()
	{
	}

	/// <summary>Takes nothing: no recording is running, so no thumbnail is ever added to a pool.</summary>
	public static void TakeThumbnail()
	{
	}
}
