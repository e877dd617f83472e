using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Replays
{
	/// <summary>
	/// Records gameplay replays that players can share, with metadata and thumbnails.
	/// </summary>
	public interface IRecordingRepository
	{
		bool IsRecordingEnabled { get; }

		void StartRecording();
		void StopRecording();
		void PauseRecording();
		void ResumeRecording();
		void SetMetadataOnRecording(string name, StringId value, params object[] args);
		void TakeScreenshot(float timeTillScreenshot);
	}
}
