using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Players.Profiles;
using UnityEngine;

namespace Bellalin.Unity.Assets.Network.Voice
{
    /// <summary>
    /// Makes the voice channels for remote talkers, each playing through its own audio source on
    /// a child of this object (the main camera). The host profile's voice volume and mute
    /// settings apply to all of them.
    /// </summary>
    public class UnityVoiceChannelFactory : MonoBehaviour, IVoiceChannelFactory
    {
        public IPlayerProfile Host { get; set; }

        public IVoiceChannel CreateVoiceChannel(uint sampleRate)
        {
            var channelObject = new GameObject("VoiceChannel");
            channelObject.transform.SetParent(this.transform, false);
            return new UnityVoiceChannel(this, channelObject.AddComponent<AudioSource>(), sampleRate);
        }
    }
}
