using System;
using System.IO;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// Writes the save file's bit-packed fields to a stream, least significant bit first, filling
	/// each byte from bit 0 up. Align (also run on Dispose) writes out a last partial byte. The
	/// stream is left open.
	/// </summary>
	public sealed class SaveFileBitWriter : IDisposable
	{
		private readonly Stream stream;
		private int currentByte;
		private int bitsInCurrentByte;

		public SaveFileBitWriter(Stream stream)
		{
			this.stream = stream;
		}

		public void WriteBit(bool value)
		{
			if (value)
			{
				currentByte |= 1 << bitsInCurrentByte;
			}
			bitsInCurrentByte++;
			if (bitsInCurrentByte == 8)
			{
				stream.WriteByte((byte)currentByte);
				currentByte = 0;
				bitsInCurrentByte = 0;
			}
		}

		public void WriteBool(bool value)
		{
			WriteBit(value);
		}

		/// <summary>
		/// Writes the low bitCount bits of value (at most 32), lowest first.
		/// </summary>
		public void WriteLSB(int value, int bitCount)
		{
			WriteUInt((uint)value, bitCount);
		}

		public void WriteUInt(uint value, int bitCount)
		{
			for (int i = 0; i < bitCount; i++)
			{
				WriteBit(((value >> i) & 1u) != 0);
			}
		}

		/// <summary>
		/// Pads the current byte with zero bits and writes it, if any bit is pending.
		/// </summary>
		public void Align()
		{
			if (bitsInCurrentByte > 0)
			{
				stream.WriteByte((byte)currentByte);
				currentByte = 0;
				bitsInCurrentByte = 0;
			}
		}

		public void Dispose()
		{
			Align();
			stream.Flush();
		}
	}
}
