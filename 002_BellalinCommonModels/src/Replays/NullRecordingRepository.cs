using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Replays
{
	/// <summary>
	/// The repository for platforms without replays: recording is never enabled and every call
	/// does nothing.
	/// </summary>
	public sealed class NullRecordingRepository : IRecordingRepository
	{
		public bool IsRecordingEnabled
		{
			get { return false; }
		}

		public void StartRecording()
		{
		}

		public void StopRecording()
		{
		}

		public void PauseRecording()
		{
		}

		public void ResumeRecording()
		{
		}

		public void SetMetadataOnRecording(string name, StringId value, params object[] args)
		{
		}

		public void TakeScreenshot(float timeTillScreenshot)
		{
		}
	}
}
