namespace Bellalin.Common.Models.Network.Voice
{
    /// <summary>
    /// The local voice capture and the codec for voice chat.
    /// </summary>
    public interface IMicrophone
    {
        void StartListening();

        void StopListening();

        /// <summary>
        /// Fills compressedData with the voice captured since the last call and returns the
        /// number of bytes written, 0 when there is none.
        /// </summary>
        uint GetLocalVoiceData(byte[] compressedData);

        /// <summary>
        /// Decompresses compressedDataSize bytes of remote voice into uncompressedData and returns
        /// the number of bytes written.
        /// </summary>
        uint TranslateRemoteVoiceData(byte[] compressedData, uint compressedDataSize, byte[] uncompressedData);
    }
}
