/*
 * Carries two audio flags that any code may change later and two unsigned size and rate limits,
 * which stay fixed after construction because their setters are private.
 */
namespace Bellalin.Common.Models.Settings {
	using System;
	public sealed class AudioSettings {
		public AudioSettings(bool loopbackEnabled, bool voiceEnabled, UInt32 maxCompressedDataSize, UInt32 voiceSampleRate) {
			LoopbackEnabled = loopbackEnabled;
			VoiceEnabled = voiceEnabled;
			MaxCompressedDataSize = maxCompressedDataSize;
			VoiceSampleRate = voiceSampleRate;
		}

		public bool LoopbackEnabled { get; set; }
		public bool VoiceEnabled { get; set; }
		public UInt32 MaxCompressedDataSize { get; private set; }
		public UInt32 VoiceSampleRate { get; private set; }
	}
}
