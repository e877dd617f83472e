/*
 * Chat network message that carries a list of players for the chat-start type, or a single player
 * for every other type. The reading constructor and Serialize use the same layout: after the type
 * byte comes either a one-byte count and that many player ids, or one player id, followed by a
 * trailing guard that is verified on read.
 */
using System.IO;

using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
	public class ChatNetworkMessage : NetworkMessage
	{
		private static readonly PlayerId[] EmptyPlayers = new PlayerId[0];

		public readonly PlayerId[] Players;
		public readonly PlayerId Player;

		public ChatNetworkMessage( NetworkMessageType messageType, PlayerId sender, BinaryReader reader )
			: base( messageType, sender )
		{
			if( messageType == NetworkMessageType.NetworkChatStart )
			{
				// The count is a single byte, so a start message read here holds at most 255
				// players.
				var length = reader.ReadByte();
				this.Player = PlayerId.Empty;
				this.Players = new PlayerId[ length ];
				for( int i = 0; i < length; ++i )
				{
					this.Players[ i ] = new PlayerId( reader );
				}
			}
			else
			{
				this.Players = EmptyPlayers;
				this.Player = new PlayerId( reader );
			}

			VerifyTrailingGuard( reader );
		}

		public ChatNetworkMessage( PlayerId[] players )
			: base( NetworkMessageType.NetworkChatStart, PlayerId.Empty )
		{
			this.Players = players;
			this.Player = PlayerId.Empty;
		}

		/// <summary>
		/// The given player serves as both the sender and the payload.
		/// </summary>
		public ChatNetworkMessage( NetworkMessageType messageType, PlayerId player )
			: base( messageType, player )
		{
			this.Players = EmptyPlayers;
			this.Player = player;
		}

		public override void Serialize( BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings )
		{
			writer.Write( (byte) this.MessageType );

			if( this.MessageType == NetworkMessageType.NetworkChatStart )
			{
				int length = this.Players.Length;
				writer.Write( (byte) length );
				for( int i = 0; i < length; ++i )
				{
					this.Players[ i ].Serialize( writer );
				}
			}
			else
			{
				this.Player.Serialize( writer );
			}

			AddTrailingGuard( writer );
		}
	}
}
