using System;
using System.IO;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// Reads what SaveFileBitWriter wrote: fields least significant bit first, each byte from bit 0
	/// up. Reading past the end of the stream throws EndOfStreamException. Dispose closes the stream.
	/// </summary>
	public sealed class SaveFileBitReader : IDisposable
	{
		private readonly Stream stream;
		private int currentByte;
		private int bitsLeftInCurrentByte;

		public SaveFileBitReader(Stream stream)
		{
			this.stream = stream;
		}

		public bool ReadBit()
		{
			if (bitsLeftInCurrentByte == 0)
			{
				currentByte = stream.ReadByte();
				if (currentByte < 0)
				{
					throw new EndOfStreamException("Save data ended early.");
				}
				bitsLeftInCurrentByte = 8;
			}
			bool bit = (currentByte & 1) != 0;
			currentByte >>= 1;
			bitsLeftInCurrentByte--;
			return bit;
		}

		public bool ReadBool()
		{
			return ReadBit();
		}

		/// <summary>
		/// Reads bitCount bits (at most 32), lowest first; 32 bits come back as the int with the same
		/// bit pattern.
		/// </summary>
		public int ReadLSB(int bitCount)
		{
			return (int)ReadUInt(bitCount);
		}

		public uint ReadUInt(int bitCount)
		{
			uint value = 0;
			for (int i = 0; i < bitCount; i++)
			{
				if (ReadBit())
				{
					value |= 1u << i;
				}
			}
			return value;
		}

		public void Dispose()
		{
			stream.Dispose();
		}
	}
}
