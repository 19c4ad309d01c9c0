/*
 * Serializes a Bank into one binary image for a target platform. WriteBank first computes every
 * offset and size in the header structures, exporting grains into two memory buffers along the
 * way. It then writes the file attributes, the sound block, sound records, grain records, grain
 * payloads, optional names and user data, and finally waveform and stream data. The write order
 * has to match the offsets computed earlier. PS3 output is byte-swapped, and PS3 and PC output pad
 * each chunk start to 16 bytes.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using static Banks.Runtime;
using System.Text;

namespace Banks
{
	public static partial class BinaryExporter
	{
		/// <summary>
		/// Creates or truncates the file, and the using block disposes it even if WriteBank throws.
		/// </summary>
		public static void Write(Bank bank, Platform platform, string filename)
		{
			using (Stream stream = File.Create(filename))
			{
				WriteBank(stream, platform, bank);
			}
		}

		/// <summary>
		/// Writes at the stream's current position and leaves the stream open. Chunk offsets are
		/// counted from the start of the image, not from the stream's position.
		/// </summary>
		public static void Write(Bank bank, Platform platform, Stream stream)
		{
			WriteBank(stream, platform, bank);
		}

		/// <summary>
		/// Multiplies the sample rate by one semitone (the twelfth root of two) until it reaches
		/// 48000, counting the steps in chomp. The overshoot divided by 2854.23, which is 48000 ×
		/// (ratio − 1), gives a fraction of a semitone, and mfine/100 is added to it. One wrap in
		/// each direction pulls the fraction back toward 0–1, then it is scaled to 0–127 and the
		/// note is negated. Example: sr 44100, map 60, mfine 0 takes two steps to about 49500.6.
		/// The fraction is about 0.526, so cfine is 66 and center is −62.
		/// </summary>
		public static void SampleRateMapAndFineToCenterAndFine(int sr, int map, int mfine, out int center, out int cfine)
		{
			double srcenterd = sr;
			double cfined = 0.0d;
			int chomp = 0;
			while (srcenterd < 48000.0d) { srcenterd *= 1.0594630943592953; chomp++; }
			cfined = (srcenterd - 48000.0d) / 2854.2285292461747;
			center = map + chomp;
			cfined += (mfine / 100.0d);
			if (cfined > 1.0d) { center--; cfined--; }
			if (cfined < 0.0d) { center++; cfined++; }
			cfine = (int)(127.0d * cfined);
			center = -center;
		}

		private static void WriteBank(Stream stream, Platform platform, Bank bank)
		{
            // Pruning happens on a new Bank built from the argument and before any size is
            // computed, so VagDataSize counts only the waveforms and streams that remain.
            bank = new Bank(bank);
            bank.Waveforms.RemoveUnreferenced();
            bank.Streams.RemoveUnreferenced();

			// Determine derived parameters
			bool swapBytes = platform == Platform.PS3;
			// Only PS3 output is byte-swapped, while PS3 and PC both get 16-byte alignment padding
			// before each chunk.
			bool addPadding = platform == Platform.PS3 || platform == Platform.PC;

			SFXBlock2 sfxBlock;
			bank.Export(out sfxBlock);
			// Offsets inside the block are counted from its own start. Sound records follow the
			// block header directly, grain records follow NumSounds sound records, and GrainData
			// follows NumGrains grain records.
			sfxBlock.FirstSound = (uint)Marshal.SizeOf(sfxBlock);
			sfxBlock.FirstGrain = (uint)(sfxBlock.FirstSound + Marshal.SizeOf(typeof(SFX2)) * sfxBlock.NumSounds);
			sfxBlock.VagsInSR = bank.FixedAddress;
            sfxBlock.VagDataSize = (uint)(bank.Waveforms.GetOutputSize(platform) + bank.Streams.GetOutputSize(platform));
			// With paging, the runtime allocation is the page size. Otherwise it is the whole
			// waveform and stream data size, which also becomes the size of chunk 1.
			if (bank.PageAlloc)
				sfxBlock.SRAMAllocSize = bank.PageSize;
			else
				sfxBlock.SRAMAllocSize = sfxBlock.VagDataSize;
			sfxBlock.GrainData = (uint)(sfxBlock.FirstGrain + Marshal.SizeOf(typeof(SFXGrain2)) * sfxBlock.NumGrains);

			// Write out grains to a wave stream
			MemoryStream grainListStream = new MemoryStream();
			// Grain records and their variable-length payloads go into separate buffers so the
			// payload size is known before the names offset is fixed. Grains are visited sound by
			// sound, in the same order GetGrainIndex counts them.
			MemoryStream grainPayloadStream = new MemoryStream();
			foreach (Sound sound in bank.Sounds)
			{
				foreach (Grain grain in sound.Grains)
				{
					Print(String.Format("({0} at {1}, payload at {2})",
						grain.GetType().Name,
						grainListStream.Position,
						grainPayloadStream.Position));

					SFXGrain2 sfxGrain;
					// Exported with a waveform base address of 0, and the grain record is swapped
					// only for PS3.
					grain.Export(out sfxGrain, grainPayloadStream, platform, 0);
					MarshalUtil.Write(grainListStream, sfxGrain, platform == Platform.PS3);
				}
			}

			// Determine names block
			int namesAddr = Marshal.SizeOf(typeof(SFXBlock2))
				+ Marshal.SizeOf(typeof(SFX2)) * sfxBlock.NumSounds
				+ Marshal.SizeOf(typeof(SFXGrain2)) * sfxBlock.NumGrains
				+ (int)grainPayloadStream.Position;
			// Names, when present, start right after the grain payloads, and user data follows the
			// names.
			int currentAddr = namesAddr;

			if (bank.HasNames)
			{
				sfxBlock.BlockNames = (uint)currentAddr;
				currentAddr += Marshal.SizeOf(typeof(SFXBlockNames));
				// The names area is the SFXBlockNames header plus NumSounds + 32 name entries. The
				// 32 extra entries match the end-of-list entry WriteNames writes after each of its
				// 32 hash bins.
				currentAddr += Marshal.SizeOf(typeof(SFXName)) * (sfxBlock.NumSounds + 32);
			}

			// Determine user data block
			if (bank.HasUserData)
			{
				sfxBlock.SFXUD = (uint)currentAddr;
			}



			
			// Build up the file attributes
			Runtime.FileAttributes fileAttrs = new Runtime.FileAttributes();
			fileAttrs.type = 3;
			// Chunk 0 holds the sound block with its names and user data, and chunk 1 holds the
			// waveform and stream data.
			fileAttrs.num_chunks = 2;

			// Determine where the blocks go
			fileAttrs.where0.offset = (uint)(Marshal.SizeOf(typeof(Runtime.FileAttributes)) + Marshal.SizeOf(typeof(LocAndSize)));
			fileAttrs.where0.size = (uint)namesAddr;
			int headerPad = 0;
			if (addPadding)
				headerPad = GetAlignmentPadding((int)fileAttrs.where0.offset, 16);
			fileAttrs.where0.offset += (uint)headerPad;
			// where0.size grows by exactly the bytes that WriteNames and WriteUserData emit, so
			// chunk 1 starts right after them.
			if (bank.HasNames)
				fileAttrs.where0.size += (uint)(Marshal.SizeOf(typeof(SFXBlockNames)) + Marshal.SizeOf(typeof(SFXName)) * (sfxBlock.NumSounds + 32));
			if (bank.HasUserData)
				fileAttrs.where0.size += (uint)(Marshal.SizeOf(typeof(SFXUserData)) * sfxBlock.NumSounds);

			
			
			
			// Determine where the data body goes
			LocAndSize where1 = new LocAndSize();
			// The data chunk starts where chunk 0 ends and is then moved up to a 16-byte boundary.
			// waveformPad bytes are written in that gap below.
			where1.offset = fileAttrs.where0.offset + fileAttrs.where0.size;
			where1.size = sfxBlock.VagDataSize;
			int waveformPad = 0;
			if (addPadding)
				waveformPad = GetAlignmentPadding((int)where1.offset, 16);
			where1.offset += (uint)waveformPad;




			// Write out the file attributes
			Print("write fattr at " + stream.Position);
			// From here on, bytes are written in exactly the order the offsets above assume.
			// Moving any write would make the stored offsets point at the wrong data.
			MarshalUtil.Write(stream, fileAttrs, swapBytes);

			// Write out the data body
			Print("write body_ls at " + stream.Position);
			MarshalUtil.Write(stream, where1, swapBytes);

			// Write out header padding
			Print("write pad at " + stream.Position);
			WritePad(stream, headerPad);

			// Write out sfx block data
			Print("write sfxblock at " + stream.Position);
			// Sound records follow the block header in bank order, matching FirstSound.
			MarshalUtil.Write(stream, sfxBlock, swapBytes);
			foreach (Sound sound in bank.Sounds)
				WriteSound(stream, bank, sound, swapBytes);
			Print("write grains at " + stream.Position);
			grainListStream.WriteTo(stream);
			Print("write grain payloads at " + stream.Position);
			grainPayloadStream.WriteTo(stream);
			if (bank.HasNames)
				WriteNames(stream, bank, swapBytes);
			if (bank.HasUserData)
				WriteUserData(stream, bank, swapBytes);

			// Write out waveform padding
			Print("write waveform pad at " + stream.Position);
			WritePad(stream, waveformPad);

			// Write out the waveforms
			if (bank.Waveforms.Count > 0)
			{
				foreach (Waveform wf in bank.Waveforms)
				{
					Print(String.Format("write waveform {0} at {1}", wf.Name, stream.Position));
					// Swapped in place for PS3 and swapped back after writing, so the array
					// returned by Process is left in its original byte order.
					byte[] data = wf.Process(platform);
					if (swapBytes)
						Swap(data, wf.Codec);
                    stream.Write(data, 0, data.Length);
					if (swapBytes)
						Swap(data, wf.Codec);
                }
			}
			
			// Write out the streams
			if (bank.Streams.Count > 0)
			{
				foreach (StreamRef streamRef in bank.Streams)
				{
					Print(String.Format("write stream {0} at {1}", streamRef.ExportPath, stream.Position));
					// Stream data is written exactly as Process returns it, without swapping on
					// any platform.
					byte[] data = streamRef.Process(platform);
                    stream.Write(data, 0, data.Length);
                }
			}

		}

		/// <summary>
		/// For PCM, reverses the two 32-bit values in bytes 0–7 of the 16-byte header, leaves bytes
		/// 8–15 as they are and swaps every 16-bit sample from offset 16. For other codecs,
		/// reverses only the two 32-bit values that start 12 and 8 bytes before the end, leaving
		/// the last 4 bytes alone.
		/// </summary>
		private static void Swap(byte[] data, SoundFiles.Codec codec)
		{
			if (codec == SoundFiles.Codec.MonoPcm)
			{
				// Swap the first 16-byte header.
				Swap(ref data[0], ref data[3]);
				Swap(ref data[1], ref data[2]);
				Swap(ref data[4], ref data[7]);
				Swap(ref data[5], ref data[6]);

				// Swap all the sound data.
				for (int i = 16; i < data.Length; i += 2)
					Swap(ref data[i], ref data[i + 1]);
			}
			else
			{
				int start = data.Length - 12;
				Swap(ref data[start], ref data[start + 3]);
				Swap(ref data[start + 1], ref data[start + 2]);
				start += 4;
				Swap(ref data[start], ref data[start + 3]);
				Swap(ref data[start + 1], ref data[start + 2]);
			}
		}

		private static void Swap(ref byte x, ref byte y)
		{
			byte tmp = x;
			x = y;
			y = tmp;
		}

        /// <summary>
        /// After BuildNameHash, hashBins is read as 32 bins, and each bin's entries are followed by
        /// one end-of-list SFXName. The header is swapped by SwapSFXBlockNames and then written
        /// without a swap flag, as are the bin entries.
        /// </summary>
        private static void WriteNames(Stream stream, Bank bank, bool swapBytes)
        {
            SFXBlockNames sfxBlockNames = new SFXBlockNames();
            ArrayList[] hashBins = null;
            BuildNameHash(bank, ref sfxBlockNames, ref hashBins, swapBytes);
            if (swapBytes)
                SwapSFXBlockNames(ref sfxBlockNames);

            Print("write names at " + stream.Position);
            MarshalUtil.Write(stream, sfxBlockNames);

            for (int i = 0; i < 32; i++)
            {
                foreach (SFXName name in hashBins[i])
                    MarshalUtil.Write(stream, name);

                SFXName endOfListName = new SFXName();
                MarshalUtil.Write(stream, endOfListName, swapBytes);
            }
        }

		/// <summary>
		/// Copies at most count bytes of the ASCII form of src and stops early if the string is
		/// shorter. No terminator is written, so bytes past the text keep their previous contents.
		/// Non-ASCII characters become '?', as Encoding.ASCII encodes them.
		/// </summary>
		static unsafe void CopyString(void* dst, string src, int count)
		{
			byte[] byteSrc = Encoding.ASCII.GetBytes(src);
			byte* byteDst = (byte*)dst;
			for (int i = 0; i < count && i < byteSrc.Length; i++)
				*byteDst++ = byteSrc[i];
		}

		/// <summary>
		/// Writes one record per sound in bank order, matching the NumSounds × SFXUserData size
		/// added to chunk 0.
		/// </summary>
		private static void WriteUserData(Stream stream, Bank bank, bool swapBytes)
		{
			Print("write user data at " + stream.Position);
			foreach (Sound sound in bank.Sounds)
				MarshalUtil.Write(stream, sound.UserData, swapBytes);
		}

		/// <summary>
		/// Returns the bytes needed to reach the next multiple of alignment, or 0 if already
		/// aligned. Example: addr 40 with alignment 16 gives 16 − 8 = 8, while addr 48 gives 16,
		/// which is turned into 0.
		/// </summary>
		private static int GetAlignmentPadding(int addr, int alignment)
		{
			int amount = alignment - (addr % alignment);
			if (amount != alignment)
				return amount;
			return 0;
		}

		private static void WritePad(Stream stream, int bytes)
		{
			for (int i = 0; i < bytes; i++)
				stream.WriteByte(0);
		}

		/// <summary>
		/// FirstGrain is the byte offset of the sound's first grain within the grain list, so index
		/// 3 with grain record size S gives 3S. A sound with no grains uses index −1, and the uint
		/// cast turns −S into 2^32 − S.
		/// </summary>
		private static void WriteSound(Stream stream, Bank bank, Sound sound, bool swapBytes)
		{
			SFX2 sfx;
			sound.Export(out sfx);

			int firstGrainIndex = -1;
			if (sound.Grains.Count > 0)
				firstGrainIndex = GetGrainIndex(bank, sound.Grains[0]);
			sfx.FirstGrain = (uint)(firstGrainIndex * Marshal.SizeOf(typeof(SFXGrain2)));

			Print("write sound at " + stream.Position);
			MarshalUtil.Write(stream, sfx, swapBytes);
		}

		/// <summary>
		/// Counts grains in the same sound-then-grain order WriteBank used to fill the grain list,
		/// matching by reference, so the index is the grain's record position. Returns −1 if the
		/// grain is not found, and every call rescans from the first sound.
		/// </summary>
		private static int GetGrainIndex(Bank bank, Grain grain)
		{
			int index = 0;
			foreach (Sound sound in bank.Sounds)
			{
				foreach (Grain g in sound.Grains)
				{
                    if (object.ReferenceEquals(g, grain))
						return index;
					index++;
				}
			}
			return -1;
		}

		private static void Print(string s)
		{
		}
	}
}
