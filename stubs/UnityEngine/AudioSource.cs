// Stand-in for UnityEngine (Unity is not on this machine): plays clips without sound. It keeps its clip and settings,
// and is "playing" from Play until its clip's length has passed in game time (a blank clip lasts no
// time: it plays for the frame it was started in), or until Stop/Pause.
namespace UnityEngine
{
	/// <summary>Plays clips: state only, no sound.</summary>
	public sealed class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float startTime;
		float pauseTime;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public float pitch { get; set; } = 1f;

		public float panStereo { get; set; }

		public bool loop { get; set; }

		/// <summary>Started, not stopped or paused, and (unless looping) its clip not yet over.</summary>
		public bool isPlaying
		{
			get
			{
				float length = this.clip == null ? 0f : this.clip.length / Mathf.Max(Mathf.Abs(this.pitch), 0.01f);
				return this.playing && !this.paused && (this.loop || Time.time - this.startTime <= length);
			}
		}

		public void Play()
		{
			this.playing = true;
			this.paused = false;
			this.startTime = Time.time;
		}

		/// <summary>Plays a clip over whatever the source plays; nothing to keep here.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		public void Pause()
		{
			if (this.playing && !this.paused)
			{
				this.paused = true;
				this.pauseTime = Time.time;
			}
		}

		public void UnPause()
		{
			if (this.paused)
			{
				this.paused = false;
				this.startTime += Time.time - this.pauseTime;
			}
		}

		public void Stop()
		{
			this.playing = false;
			this.paused = false;
		}
	}
}
