/*
 * Reads and writes the flag byte at offset 1 of 16-byte VAG blocks, mostly through raw pointers;
 * setters overwrite that whole byte.
 */
namespace SoundFiles
{
	public class VagUtil
	{
		/// <summary>
		/// Masked tests overlap, so a flag of 6 also satisfies IsLoop because 6 &amp; 2 equals 2.
		/// </summary>
		public static unsafe bool IsLoopStart(byte* data)
		{
			return (*(data + 1) & 6) == 6;
		}

		public static unsafe void SetLoopStart(byte* data)
		{
			*(data + 1) = 6;
		}

		public static unsafe bool IsLoop(byte* data)
		{
			return (*(data + 1) & 2) == 2;
		}

		public static unsafe void SetLoop(byte* data)
		{
			*(data + 1) = 2;
		}

		/// <summary>
		/// Lead-out value 7 also passes this check, since 7 &amp; 3 equals 3.
		/// </summary>
		public static unsafe bool IsLoopEnd(byte* data)
		{
			return (*(data + 1) & 3) == 3;
		}

		public static unsafe void SetLoopEnd(byte* data)
		{
			*(data + 1) = 3;
		}

		/// <summary>
		/// Reads all 16 bytes at the pointer; any nonzero byte makes it false.
		/// </summary>
		public static unsafe bool IsLeadIn(byte* data)
		{
			byte* ptr = data;
			for (int i = 0; i < 16; i++)
			{
				if (*(ptr++) != 0)
				{
					return false;
				}
			}
			return true;
		}

		public static void SetLeadOut(byte[] data, int offset)
		{
			data[offset + 1] = 7;
		}

		public static unsafe bool IsLeadOut(byte* data)
		{
			return *(data + 1) == 7;
		}

		public static int BlockSize = 16;

		public static int BlockSamples = 28;
	}
}
