/*
 * Helpers shared by the model loaders. They split space-separated text into typed arrays, round
 * offsets up to an alignment, swap two values, and read a whole file into memory.
 */
using System;
using System.IO;

internal static class LoadUtils
{
	private delegate void ParseDelegate<T>(string s, out T t);

	/// <summary>
	/// Walks the string once. Each time it reaches a space that ends a non-empty run, or the end of
	/// the string, it parses that run into the next output slot, so "1 2 3" fills three slots. The
	/// caller must size dataOut to the token count.
	/// </summary>
	private static void Parse<T>(string dataIn, T[] dataOut, ParseDelegate<T> parseDelegate)
	{
		int start = 0;
		int i = 0;
		int idxOut = 0;
		for (; i <= dataIn.Length; i++)
		{
			if (i == dataIn.Length || ((dataIn[i] == ' ') && (i > start)))
			{
				string s = dataIn.Substring(start, i - start);
				parseDelegate((s), out dataOut[idxOut]);
				idxOut++;
				start = i + 1;
			}
		}
	}

	public static void ParseFloat(string s, out float v)
	{
		// Invariant culture keeps '.' as the decimal separator whatever the machine locale.
		v = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static void ParseUShort(string s, out ushort v)
	{
		v = ushort.Parse(s);
	}

	public static void ParseUInt(string s, out uint v)
	{
		v = uint.Parse(s);
	}

	public static void ParseHexUInt(string s, out uint v)
	{
		v = uint.Parse(s, System.Globalization.NumberStyles.AllowHexSpecifier);
	}

	public static void Parse(string dataIn, float[] dataOut)
	{
		Parse(dataIn, dataOut, ParseFloat);
	}

	public static void Parse(string dataIn, ushort[] dataOut)
	{
		Parse(dataIn, dataOut, ParseUShort);
	}

	public static void Parse(string dataIn, uint[] dataOut)
	{
		Parse(dataIn, dataOut, ParseUInt);
	}

	public static void ParseHex(string dataIn, uint[] dataOut)
	{
		Parse(dataIn, dataOut, ParseHexUInt);
	}

	/// <summary>
	/// Rounds val up to the next multiple of alignment, which must be a power of two for the mask
	/// to work. E.g. Align(130, 128) = 257 &amp; ~127 = 256.
	/// </summary>
	public static uint Align(uint val, uint alignment)
	{
		return (val + alignment - 1) & ~(alignment - 1);
	}

	public static void Swap<T>(ref T t1, ref T t2)
	{
		T tmp = t1; t1 = t2; t2 = tmp;
	}

	public static byte[] ReadAllBytes(string path)
	{
		using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			int offset = 0;
			long lengthLong = fileStream.Length;
			if (lengthLong > int.MaxValue)
			{
				throw new IOException("File too long");
			}
			int length = (int)lengthLong;
			byte[] bytes = new byte[length];

			// Read may return fewer bytes than asked, so the loop repeats until the whole length
			// is filled. A zero read means the file ended early and throws.
			while (length > 0)
			{
				int read = fileStream.Read(bytes, offset, length);
				if (read == 0)
				{
					throw new InvalidOperationException("End of file reached before expected");
				}
				offset += read;
				length -= read;
			}
			return bytes;
		}
	}
}
