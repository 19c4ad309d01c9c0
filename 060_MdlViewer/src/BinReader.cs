/*
 * Reads big-endian values from a byte array at cursor m_offset, which each Read call advances past
 * the bytes it consumes.
 */
using System;

public class BinReader
{
	public byte[] m_data;
	public uint m_offset;

	public BinReader(byte[] data, uint offset)
	{
		this.m_data = data;
		this.m_offset = offset;
	}

	public char ReadChar()
	{
		return (char)m_data[m_offset++];
	}

	public byte ReadUChar()
	{
		return m_data[m_offset++];
	}

	public int ReadInt()
	{
		// Most significant byte first: bytes 00 00 01 02 give 258.
		return m_data[m_offset++] * 0x1000000 + m_data[m_offset++] * 0x10000 + m_data[m_offset++] * 0x100 + m_data[m_offset++];
	}

	public uint ReadUInt()
	{
		return (uint)(m_data[m_offset++] * 0x1000000 + m_data[m_offset++] * 0x10000 + m_data[m_offset++] * 0x100 + m_data[m_offset++]);
	}

	public uint ReadOffset()
	{
		// m_offset is read before ReadUInt advances it, so the offset counts from the field's
		// start.
		return m_offset + ReadUInt();
	}

	public float ReadFloat()
	{
		uint tmp = ReadUInt();
		return BitConverter.ToSingle(BitConverter.GetBytes(tmp), 0);
	}

	public short ReadShort()
	{
		return (short)(m_data[m_offset++] * 0x100 + m_data[m_offset++]);
	}

	public ushort ReadUShort()
	{
		return (ushort)(m_data[m_offset++] * 0x100 + m_data[m_offset++]);
	}

	public string ReadString()
	{
		string tmp = "";
		// The terminating zero byte is not consumed.
		while (m_data[m_offset] != 0)
			tmp += (char)m_data[m_offset++];
		return tmp;
	}
}
