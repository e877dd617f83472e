namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Limits that apply while writing a message: the whole message, with its queued messages and
    /// voice data, must fit in MaxMessageLength bytes.
    /// </summary>
    public class NetworkMessageSerializationSettings
    {
        public NetworkMessageSerializationSettings(int maxMessageLength)
        {
            this.MaxMessageLength = maxMessageLength;
        }

        public int MaxMessageLength { get; private set; }
    }
}
