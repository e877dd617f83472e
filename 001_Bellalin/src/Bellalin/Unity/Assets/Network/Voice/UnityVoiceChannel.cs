using System;
using Bellalin.Common.Models.Network.Voice;
using UnityEngine;

namespace Bellalin.Unity.Assets.Network.Voice
{
    /// <summary>
    /// Plays one remote player's voice: each packet of 16-bit little-endian mono samples becomes a
    /// clip played on the channel's audio source, at the host's voice volume (0-10), and nothing
    /// is played while the host mutes.
    /// </summary>
    public class UnityVoiceChannel : IVoiceChannel
    {
        private readonly UnityVoiceChannelFactory factory;
        private readonly uint sampleRate;
        private AudioSource source;

        public UnityVoiceChannel(UnityVoiceChannelFactory factory, AudioSource source, uint sampleRate)
        {
            this.factory = factory;
            this.source = source;
            this.sampleRate = sampleRate;
        }

        public void PlayVoiceData(byte[] data, uint size)
        {
            var host = this.factory.Host;
            int sampleCount = (int)Math.Min(size, (uint)data.Length) / 2;
            if (this.source == null || sampleCount == 0 || (host != null && (host.ShouldMute || host.IsMutingLocalMachine)))
            {
                return;
            }

            var samples = new float[sampleCount];
            for (int i = 0; i < sampleCount; i++)
            {
                samples[i] = (short)(data[2 * i] | (data[2 * i + 1] << 8)) / 32768f;
            }

            AudioClip clip = AudioClip.Create("Voice", sampleCount, 1, (int)this.sampleRate, false);
            clip.SetData(samples, 0);
            this.source.volume = host != null ? host.VoiceVolume / 10f : 1f;
            this.source.clip = clip;
            this.source.Play();
        }

        public void Dispose()
        {
            if (this.source != null)
            {
                this.source.Stop();
                UnityEngine.Object.Destroy(this.source.gameObject);
                this.source = null;
            }
        }
    }
}
