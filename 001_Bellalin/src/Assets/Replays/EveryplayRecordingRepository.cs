/*
 * Implements IRecordingRepository over the Everyplay plugin's static API. Each recording, sharing,
 * metadata and thumbnail call is gated on CanRecord, so these calls do nothing where Everyplay is
 * unsupported or not ready. Thumbnails can be taken at once or scheduled: TakeScreenshot stores a
 * due time, and Update takes the thumbnail on the first frame after it while recording is active
 * and not paused.
 */
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using UnityEngine;

namespace Assets.Replays
{
	public class EveryplayRecordingRepository : MonoBehaviour, IRecordingRepository
	{
		public float timeBetweenThumbnails = 0.5f;

		/// <summary>
		/// Time.time at which Update takes a scheduled thumbnail. -1, like any value not above 0,
		/// means nothing is pending. A later TakeScreenshot call overwrites an earlier schedule.
		/// </summary>
		private float nextThumbnailTime = -1f;

		public EveryplayRecordingRepository()
		{
		}

		private bool CanRecord
		{
			get
			{
				return Everyplay.IsSupported() && Everyplay.IsRecordingSupported() && Everyplay.IsReadyForRecording();
			}
		}

		public ISettings Settings { get; set; }

		public bool IsRecordingEnabled
		{
			get
			{
				return CanRecord;
			}
		}

		public void StartRecording()
		{
			if (CanRecord)
			{
				Everyplay.StartRecording();
			}
		}

		public void StopRecording()
		{
			if (CanRecord && Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
		}

		public void ShareLastRecording()
		{
			if (CanRecord)
			{
				Everyplay.ShowSharingModal();
			}
		}

		public void ResumeRecording()
		{
			if (CanRecord)
			{
				Everyplay.ResumeRecording();
			}
		}

		public void PauseRecording()
		{
			if (CanRecord)
			{
				Everyplay.PauseRecording();
			}
		}

		public void SetMetadataOnRecording(string name, StringId value, params object[] args)
		{
			if (CanRecord)
			{
				Everyplay.SetMetadata(name, Bellalin.Unity.Assets.Resources.Strings.Localize(value, args));
			}
		}

		public void TakeScreenshot(float timeTillScreenshot)
		{
			if (CanRecord && Everyplay.IsRecording() && !Everyplay.IsPaused())
			{
				// A delay of 0, within float tolerance, shoots at once. A delay of 0.5 at
				// Time.time 10 fires on the first unpaused Update after 10.5.
				if (Mathf.Approximately(0, timeTillScreenshot))
				{
					TakeScreenshotInternal();
				}
				else
				{
					nextThumbnailTime = Time.time + timeTillScreenshot;
				}
			}
		}

		public void Update()
		{
			if (CanRecord
				&& Everyplay.IsRecording()
				&& !Everyplay.IsPaused()
				&& nextThumbnailTime > 0
				&& Time.time > nextThumbnailTime)
			{
				TakeScreenshotInternal();
			}
		}

		private void TakeScreenshotInternal()
		{
			nextThumbnailTime = -1;
			Everyplay.TakeThumbnail();
		}

	}
}
