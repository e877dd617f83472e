/*
 * Identifies a player by a player type, a 64-bit network id and a secondary id that marks a player
 * under a network parent, with a flag for locally made fake ids. Ids are compared on all four
 * values. They are written to binary in a compact form: the type byte, the network id, and the
 * secondary id only for non-network types. The parent-relative form writes a single marker byte
 * when the id equals the given parent, and the matching reader constructor rebuilds the id from
 * that parent.
 */
using System;
using System.IO;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Players
{
	public struct PlayerId : IEquatable<PlayerId>
	{
		public static readonly PlayerId Empty = new PlayerId(PlayerType.None, 0, 0);

		/// <summary>Written by Serialize(writer, parent) for the parent itself; no PlayerType has this value.</summary>
		private const byte SameAsParent = byte.MaxValue;

		public readonly ulong NetworkId;
		public readonly string NetworkIdString;
		public readonly PlayerType PlayerType;		
		public readonly ushort SecondaryId;
		public readonly bool IsFake;
		
		/// <summary>
		/// Reads the form written by Serialize(writer, parent). A leading SameAsParent byte means
		/// "same as parent", so nothing more is read. In that case NetworkIdString holds the
		/// parent's full ToString form.
		/// </summary>
		public PlayerId(BinaryReader reader, PlayerId parentPlayerId)
		{
			PlayerType playerType = (PlayerType)reader.ReadByte();
			if ((byte)playerType == SameAsParent)
			{
				PlayerType = parentPlayerId.PlayerType;
				NetworkId = parentPlayerId.NetworkId;
				NetworkIdString = parentPlayerId.ToString();
				SecondaryId = parentPlayerId.SecondaryId;
			}
			else
			{
				ulong netId = reader.ReadUInt64();			
				PlayerType = playerType;
				NetworkId = netId;
				NetworkIdString = netId.ToString();

				// Network-type ids carry no secondary id on the wire and read back with 0.
				if (PlayerType != PlayerType.Network)
				{
					SecondaryId = reader.ReadUInt16();
				}
				else
				{
					SecondaryId = 0;
				}
			}
			IsFake = false;
		}

		/// <summary>
		/// Arguments are evaluated left to right, so the type byte is read before the network id;
		/// the secondary id follows for non-network types.
		/// </summary>
		public PlayerId(BinaryReader reader)
			:this((PlayerType)reader.ReadByte(), reader.ReadUInt64(), 0)
		{
			if (PlayerType.Network != PlayerType)
			{
				SecondaryId = reader.ReadUInt16();
			}
		}

		public PlayerId(PlayerType playerType, ulong networkId, ushort secondaryId, bool isFake)
		{
			this.PlayerType = playerType;
			this.NetworkId = networkId;
			this.NetworkIdString = networkId.ToString();			
			this.SecondaryId = secondaryId;
			this.IsFake = isFake;			
		}

		public PlayerId(PlayerType playerType, ulong networkId, ushort secondaryId)
			: this(playerType, networkId, secondaryId, false)
		{
		}

		/// <summary>
		/// The string is hashed into NetworkId, and the original text is kept in NetworkIdString in
		/// place of the number.
		/// </summary>
		public PlayerId(PlayerType playerType, string networkId)
			: this(playerType, ConvertStringToConsistentUlong(networkId), 0)
		{
			NetworkIdString = networkId;
		}

		/// <summary>
		/// A nonzero secondary id marks a child. Ids from GetNewPlayerId start at 1, and after
		/// 65535 calls the counter wraps to 0.
		/// </summary>
		public bool HasParent
		{
			get { return SecondaryId != 0; }
		}

		public PlayerId ParentPlayer
		{
			get { return new PlayerId(PlayerType.Network, NetworkId, 0); }
		}

		private static ulong currentFakeId = ulong.MaxValue;
		
		public static PlayerId GetFakePlayerId()
		{
			// The shared counter counts down, so the first fake id has NetworkId ulong.MaxValue -
			// 1 and the next has ulong.MaxValue - 2.
			return new PlayerId(PlayerType.Network, --currentFakeId, 0, true);
		}
		
		private static ushort nextSecondaryId;
			
		public static PlayerId GetNewPlayerId(PlayerType playerType, PlayerId parentPlayerId)
		{
			return new PlayerId(playerType, parentPlayerId.NetworkId, ++nextSecondaryId);
		}
		
		public static bool operator ==(PlayerId x, PlayerId y) 
		{
			return x.Equals(y);
		}
		
		public static bool operator !=(PlayerId x, PlayerId y) 
		{
			return !(x == y);
		}
		
		public void Serialize(BinaryWriter writer)
		{
			writer.Write((byte)PlayerType);
			writer.Write(NetworkId);
			
			if (PlayerType != PlayerType.Network)
			{
				writer.Write(SecondaryId);
			}
		}
		
		public void Serialize(BinaryWriter writer, PlayerId parentPlayerId)
		{			
			if (parentPlayerId == this)
			{
				writer.Write( SameAsParent );
			}
			else
			{
				Serialize(writer);
			}
		}

		/// <summary>
		/// IsFake is left out of the hash, which still gives equal ids equal hashes because Equals
		/// compares it as well.
		/// </summary>
		public override int GetHashCode()
		{
			return PlayerType.GetHashCode() ^ NetworkId.GetHashCode() ^ SecondaryId.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}/{1}/{2}/{3}", PlayerType, NetworkId, SecondaryId, IsFake);
		}

		public bool Equals(PlayerId other)
		{
			return PlayerType == other.PlayerType
				&& NetworkId == other.NetworkId
				&& SecondaryId == other.SecondaryId
				&& IsFake == other.IsFake;
		}

		public override bool Equals(object other)
		{
			return (other is PlayerId) && Equals((PlayerId)other);
		}

		public bool IsChildOf(PlayerId other)
		{
			return PlayerType != PlayerType.Network && other.PlayerType == PlayerType.Network && NetworkId == other.NetworkId;
		}

		private static ulong ConvertStringToConsistentUlong(string value)
		{
			// Return a 64-bit number derived from a given string.
			ulong result = 0;
			ulong prime = 12297829382473034410UL;
			bool mod = false;
			// Each char is multiplied by a running factor and XORed into the result. The factor
			// alternates between dividing by 3 and multiplying by 4, and the arithmetic wraps in
			// the default unchecked context.
			foreach (char c in value)
			{
				result ^= prime * c;
				mod = !mod;
				if (mod)
				{
					prime /= 3;
				}
				else
				{
					prime *= 4;
				}
			}
			return result;
		}
	}
}
