/*
 * Peer-to-peer transport that owns four reusable message buffers, each sized to
 * NetworkMessage.MaxMessageLength and wrapped by a MemoryStream and a BinaryReader, plus one
 * BinaryWriter over the first stream. Service messages are rejected, since they aren't sent over
 * this peer-to-peer path.
 */
using System;
using System.IO;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Players;
using Dramelix;

namespace Dramelix.PlatformSpecific.Network
{
   internal class AndroidNetworkTransport : IDisposable, INetworkTransport
   {
      private const int MaxReadsPerFrame = 20;
      private const int BufferCount = 4;

      private readonly INetworkMessageFactory networkMessageFactory;
      private readonly byte[][] buffer;
      private readonly MemoryStream[] bufferStream;
      private readonly BinaryReader[] bufferReader;
      private readonly uint[] reusableMessageSizes;
      private readonly BinaryWriter bufferWriter;
      private readonly IPresenceFactory presenceFactory;


      public AndroidNetworkTransport(INetworkMessageFactory networkMessageFactory, IPresenceFactory presenceFactory)
      {
         this.bufferStream = new MemoryStream[AndroidNetworkTransport.BufferCount];
         this.buffer = new byte[AndroidNetworkTransport.BufferCount][];
         this.bufferReader = new BinaryReader[AndroidNetworkTransport.BufferCount];
         this.reusableMessageSizes = new uint[AndroidNetworkTransport.BufferCount];
         for (int i = 0; i < AndroidNetworkTransport.BufferCount; ++i)
         {
            this.bufferStream[i] = new MemoryStream(NetworkMessage.MaxMessageLength);
            // Setting the length to the full capacity lets readers reach every byte. GetBuffer
            // then returns the stream's own backing array, so bytes placed in buffer[i] are read
            // by bufferReader[i] without copying.
            this.bufferStream[i].SetLength(NetworkMessage.MaxMessageLength);
            this.buffer[i] = this.bufferStream[i].GetBuffer();
            this.bufferReader[i] = new BinaryReader(this.bufferStream[i]);
         }
         // The writer shares stream 0 with bufferReader[0], so the two share one position.
         this.bufferWriter = new BinaryWriter(this.bufferStream[0]);

         this.networkMessageFactory = networkMessageFactory;

         this.presenceFactory = presenceFactory;
      }


      public event EventHandler<NetworkMessageEventArgs> MessageReceived;


      public void SendServiceMessage(NetworkMessage message)
      {
         // Always throws, whatever the message.
         throw new NotSupportedException("Cannot send service messages P2P");
      }


      public void SendDirectMessage(NetworkMessage message, PlayerId playerId)
      {
      }

      public void Update(float elapsedTime)
      {
      }


      public void Dispose()
      {
      }
   }
}
