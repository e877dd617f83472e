namespace Bellalin.Common.Models.Network.Voice
{
    using Bellalin.Common.Models.Players.Profiles;

    /// <summary>
    /// Makes a voice channel per remote talker, on behalf of the local host profile.
    /// </summary>
    public interface IVoiceChannelFactory
    {
        IPlayerProfile Host { get; set; }

        IVoiceChannel CreateVoiceChannel(uint sampleRate);
    }
}
