namespace Bellalin.Common.Models.Network
{
    using System;

    using Bellalin.Common.Models.Network.Messages;

    /// <summary>
    /// Carries one received network message; the message is fixed at construction.
    /// </summary>
    public class NetworkMessageEventArgs : EventArgs
    {
        public NetworkMessageEventArgs(NetworkMessage message)
        {
            this.Message = message;
        }

        public NetworkMessage Message { get; private set; }
    }
}
