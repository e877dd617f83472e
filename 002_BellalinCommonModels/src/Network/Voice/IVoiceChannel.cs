namespace Bellalin.Common.Models.Network.Voice
{
    using System;

    /// <summary>
    /// Plays one remote player's voice.
    /// </summary>
    public interface IVoiceChannel : IDisposable
    {
        void PlayVoiceData(byte[] data, uint size);
    }
}
