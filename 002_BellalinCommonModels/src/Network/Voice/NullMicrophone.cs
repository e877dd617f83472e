namespace Bellalin.Common.Models.Network.Voice
{
    /// <summary>
    /// Used on platforms without voice chat: nothing is captured, and remote voice decodes to
    /// nothing.
    /// </summary>
    public class NullMicrophone : IMicrophone
    {
        public void StartListening()
        {
        }

        public void StopListening()
        {
        }

        public uint GetLocalVoiceData(byte[] compressedData)
        {
            return 0u;
        }

        public uint TranslateRemoteVoiceData(byte[] compressedData, uint compressedDataSize, byte[] uncompressedData)
        {
            return 0u;
        }
    }
}
