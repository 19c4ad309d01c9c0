using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using Pridaren.Pipelines;
using static Banks.Runtime;

namespace Banks
{
	public static partial class BinaryExporter
	{
		/// <summary>
		/// Sorts the sound names into 32 hash bins (the sum of a name's 16 bytes, modulo 32). Each
		/// bin's offset is where its entries start in the name table behind the SFXBlockNames; every
		/// bin ends with an empty entry.
		/// </summary>
		private static unsafe void BuildNameHash(Bank bank, ref SFXBlockNames names, ref ArrayList[] hashBins, bool swapBytes)
		{
			hashBins = new ArrayList[32];
			for (int i = 0; i < 32; i++)
				hashBins[i] = new ArrayList();

			byte[] blockName = NameBytes(bank.Name);
			names.BlockName0 = BitConverter.ToUInt32(blockName, 0);
			names.BlockName1 = BitConverter.ToUInt32(blockName, 4);
			names.SFXNameTableOffset = (uint)Marshal.SizeOf(typeof(SFXBlockNames));

			for (int i = 0; i < bank.Sounds.Count; i++)
			{
				byte[] bytes = NameBytes(bank.Sounds[i].Name);
				SFXName name = new SFXName();
				name.Name0 = BitConverter.ToUInt32(bytes, 0);
				name.Name1 = BitConverter.ToUInt32(bytes, 4);
				name.Name2 = BitConverter.ToUInt32(bytes, 8);
				name.Name3 = BitConverter.ToUInt32(bytes, 12);
				name.Index = (short)i;
				int bin = 0;
				foreach (byte b in bytes)
					bin += b;
				hashBins[bin % 32].Add(swapBytes ? (SFXName)Swapper.SwapFields(name) : name);
			}

			int offset = 0;
			for (int i = 0; i < 32; i++)
			{
				names.SFXHashOffsets[i] = (short)offset;
				offset += (hashBins[i].Count + 1) * Marshal.SizeOf(typeof(SFXName));
			}
		}

		private static void SwapSFXBlockNames(ref SFXBlockNames names)
		{
			names = (SFXBlockNames)Swapper.SwapFields(names);
		}

		/// <summary>The first 16 ASCII bytes of a name, zero padded.</summary>
		private static byte[] NameBytes(string name)
		{
			byte[] bytes = new byte[16];
			byte[] ascii = Encoding.ASCII.GetBytes(name ?? "");
			Array.Copy(ascii, bytes, Math.Min(ascii.Length, 16));
			return bytes;
		}
	}
}
