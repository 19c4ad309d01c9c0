/*
 * Wraps a native array of per-channel wave records held through an unmanaged pointer and offers
 * loading, VAG compression and decompression, filtering, normalising, loop editing and saving.
 * Most operations read m_infos and loop over its channels, calling a Module1 routine per channel
 * and turning any nonzero result code into an ApplicationException that carries the library's
 * error text. Editing operations refuse to run while the codec is VAG or VAGL2, so callers
 * decompress first, edit, then compress again. Dispose, Close and the finalizer path all free the
 * native block and clear the pointer.
 */
using System;
using System.IO;

namespace SoundFiles {
  public partial class SoundFile : IDisposable {
    /// <summary>
    /// Native block owned by this instance: holds the codec, channel count, sample rate and a
    /// per-channel infos array; it is freed through Module1.svagWave_Free and is null once
    /// released.
    /// </summary>
    private unsafe _SvagInfoArray* m_infos;
    
    /// <summary>
    /// Treats a single buffer as a one-channel input and forwards it to the multi-buffer
    /// constructor.
    /// </summary>
    public SoundFile(byte[] data, int sampleRate, Codec codec) : this(new[] { data }, sampleRate, codec) {
    }

    public SoundFile(byte[][] data, int sampleRate, Codec codec) {
      Init(data, sampleRate, codec);
    }

    /// <summary>
    /// The file type comes only from the extension, so a file named "x.bin" is rejected here even
    /// if its contents are readable.
    /// </summary>
    public SoundFile(string path) {
      var t = GetFileType(path);
      if (null == t) {
        throw new ApplicationException("Unknown file type.");
      }

      Init(path, (FileType)t);
    }

    public SoundFile(string path, FileType fileType) {
      Init(path, fileType);
    }

    private unsafe void DestroyInfos() {
      var d = m_infos; if (d != null) Module1.svagWave_Free(d);
      m_infos = null;
    }

    private unsafe void FinalizeInfos() {
      var d = m_infos; if (d != null) Module1.svagWave_Free(d);
      m_infos = null;
    }

    protected virtual unsafe void Dispose(bool disposing) {
      if (disposing) {
        // Clearing the pointer after freeing turns a second Dispose or Close into a no-op instead
        // of a second native free.
        var d = m_infos; if (d != null) Module1.svagWave_Free(d);
        m_infos = null; 
      } else {
        FinalizeInfos();
      }
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    
    public unsafe void Close() {
      var d = m_infos; if (d != null) Module1.svagWave_Free(d);
        m_infos = null; 
    }

    public unsafe void Compress(bool smartLoop, bool level2) {
      int i;
      
      var d = m_infos;
      // Data that is already VAG or VAGL2 is left as it is, so calling this twice compresses only
      // once.
      if ((d->dataCodec == (int)Codec.VAG) || (d->dataCodec == (int)Codec.VAGL2)) return;
      for (i = 0; i < d->channels; i++) {
        int r;
        if (level2) {
          // Each channel is compressed in place through its own infos entry; the first failing
          // channel throws, and the channels before it stay compressed.
          r = Module1.svagWaveVagL2_Compress(&d->infos[i], smartLoop ? 1 : 0);
        } else {
          r = Module1.svagWaveVag_Compress(&d->infos[i], smartLoop ? 1 : 0);
        }

        if (0 != r) throw new ApplicationException(new string(Module1.svagWave_GetError(r)));
      }
    }

    public unsafe void Decompress() {
      var d = m_infos;
      
      if ((d->dataCodec != (int)Codec.VAG) && (d->dataCodec != (int)Codec.VAGL2)) return;
      for (var i = 0; i < d->channels; i++) {
        int r;
        // The variant is chosen from the stored codec, not from a parameter, so data is always
        // decoded with the codec it was encoded with.
        if ((Codec)d->dataCodec == Codec.VAGL2) {
          r = Module1.svagWaveVagL2_Decompress(&d->infos[i]);
        } else {
          r = Module1.svagWaveVag_Decompress(&d->infos[i]);
        }
        if (0 != r) throw new ApplicationException(new string(Module1.svagWave_GetError(r)));
      }
    }

    public unsafe Codec DataCodec { get { return (Codec)m_infos->dataCodec; } }
    public unsafe int Frames { get { return m_infos->dataSize; } }
    public unsafe int Channels { get { return m_infos->channels; } }
    public unsafe int SampleRate { get { return m_infos->sampleRate; } set { m_infos->sampleRate = value; } }
    public unsafe void ClearLoop() {
      var d = m_infos;
      switch (d->dataCodec) {
        case (int)Codec.VAG:
        case (int)Codec.VAGL2:
          throw new ApplicationException("Can't change loops on compressed data.");
      }
      // Only the loop cue of voice 0 on channel 0 is released, and the count is reset so no stale
      // cue array is read later.
      Module1.free(d->infos[0].voice[0].loopCue.cue);
      d->infos[0].voice[0].loopCue.cue = null;
      d->infos[0].voice[0].loopCue.count = 0;
    }

    public unsafe void SetLoop(int loopStart, int loopEnd) {
      switch (m_infos->dataCodec) {
        case (int)Codec.VAG:
        case (int)Codec.VAGL2:
          throw new ApplicationException("Can't change loops on compressed data.");
      }
      SetLoopCue(loopStart, loopEnd);
    }

    public unsafe int DataSize {
      get {
        var d = &(m_infos->infos[0]);
        // Uncompressed size is bytes per sample times dataSize, e.g. 16 bits and 1000 gives 2000
        // bytes; compressed size maps every 28 samples to a 16-byte block, e.g. 280 gives 160.
        if (d->compressed == 0)
          return (int)((d->dataBits / 8) * d->dataSize);
        return (d->dataSize / 28) * 16;
      }
    }
    
    public void Save(string filename) {
      var t = GetFileType(filename);
      if (null == t) throw new ApplicationException("Unknown format.");
      Save(filename, (FileType)t);
    }

    public static bool CanRead(string path) {
      return GetFileType(path) != null;
    }

    public void Resample(int sampleRate, int alignSamples) {
      Resample(sampleRate, 25f, alignSamples);
    }

    public unsafe void Filter(FilterType type, float atten, float freq1, float freq2, float bandwidth) {
      int i;

      var d = m_infos;
      switch (d->dataCodec) {
        case (int)Codec.VAG:
        case (int)Codec.VAGL2:
          throw new ApplicationException("Can't filter compressed data.");
      }

      for (i = 0; i < d->channels; i++) {
        var r = Module1.svagWave_Filter(&d->infos[i], (int)type, atten, freq1, freq2, bandwidth);
        if (0 != r) throw new ApplicationException(new string(Module1.svagWave_GetError(r)));
      }
    }

    public unsafe void Normalize(int percent) {
      int i;

      var d = m_infos;
      switch (d->dataCodec) {
        case (int)Codec.VAG:
        case (int)Codec.VAGL2:
          throw new ApplicationException("Can't normalize compressed data.");
      }

      for (i = 0; i < d->channels; i++) {
        Module1.svagWave_Normalize(d, percent, 0, 0);
      }
    }

    public unsafe void Unclip() {
      int i;

      var d = m_infos;
      switch (d->dataCodec) {
        case (int)Codec.VAG:
        case (int)Codec.VAGL2:
          throw new ApplicationException("Can't normalize compressed data.");
      }

      for (i = 0; i < d->channels; i++) {
        Module1.svagWave_Normalize(d, 95, 95, 0);
      }
    }
    
    private static FileType? GetFileType(string filename)
	  {
		  // The comparison ignores case through ToUpper; a name with no extension yields an empty
		  // string and falls to null.
		  switch (Path.GetExtension(filename).ToUpper())
		  {
			  case ".WAV":
				  return FileType.WAV;
			  case ".AIF":
			  case ".AIFF":
				  return FileType.AIFF;
			  case ".VAG":
				  return FileType.VAG;
			  case ".XVAG":
				  return FileType.XVAG;
			  default:
          return null;
		  }
	  }

    private unsafe void ClearLoopCue() {
      var d0 = &(m_infos->infos[0]); // first channel only
      Module1.free(d0->voice[0].loopCue.cue);
      d0->voice[0].loopCue.cue = null;
      d0->voice[0].loopCue.count = 0;
    }

    private static unsafe string GetSvagError(int result) {
      return new string(Module1.svagWave_GetError(result));
    }

    /// <summary>
    /// Rounds to the nearest multiple, with halfway rounding down: with alignment 28, 100 has
    /// remainder 16 and becomes 112, while 90 has remainder 6 and becomes 84; a negative result is
    /// clamped to 0.
    /// </summary>
    private static int Align(int sample, int alignment) {
      var r = sample % alignment;
      if (r != 0) {
        if (r <= alignment / 2) {
          sample -= r;
        } else {
          sample += alignment - r;
        }
      }
      if (sample < 0) sample = 0;
      return sample;
    }

    /// <summary>
    /// Exchanges the two bytes of a 16-bit value, e.g. 0x1234 becomes 0x3412; masking with 0xFF
    /// drops the sign bits that the right shift carries in.
    /// </summary>
    private unsafe void Swap(short *s) {
      var d = *s;
      *s = (short)(((short)(d << 8) ^ (d >> 8)) & 0xFF ^ (short)(d << 8));
    }

    private unsafe void SetByteOrder(bool littleEndian) {
      int c;

      var d = m_infos;
      for (c = 0; c < d->channels; c++) {
        var e = &(d->infos[c]); // channel
        // Bit 0 of dataFlags clear marks little-endian data, so the flag is flipped and every
        // sample is swapped only for channels whose order differs from the one requested.
        var le = (e->dataFlags & 1) == 0;
        if (littleEndian != le) {
          e->dataFlags ^= 1; // invert flag
          {
            var i = (short*)e->data; // byte swap stream
            // dataSize is counted in 16-bit samples here, so the end pointer is dataSize shorts
            // past the start.
            var end = i + e->dataSize; // stream end
            while (i < end) {
              var d1 = *i;
              *i = (short)(((short)(d1 << 8) ^ (d1 >> 8)) & 0xFF ^ (short)(d1 << 8));
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Trims a raw VAG stream to its audio blocks and finds its loop points, returning the first
    /// block and writing the trimmed byte count back to size; the result is null if size is not a
    /// multiple of 16, and a loop point stays -1 when no block carries its flag.
    /// </summary>
    private static unsafe byte* ParseVag(byte* data, int* size, int* loopStart, int* loopEnd) {
      byte *d1 = (data), d4;
      var end = (d1 + *size);
      *loopEnd = -1; *loopStart = -1;
      if (*size % 16 != 0) return null;
      if (d1 < end && VagUtil.IsLeadIn(d1)) d1 += 16;
      {
        var d2 = end - 16;
        if (d2 >= d1 && VagUtil.IsLeadOut(d2)) {
          do {
            end = d2;
            d2 = end - 16;
          } while (d2 >= d1 && VagUtil.IsLeadOut(d2));
        }
      }

      {
        var i = 0;
        var d3 = d1;
        while (d3 < end) {
          // Block offsets become sample positions at 28 samples per block: a start flag in the
          // third block (i = 32) gives 56, and an end flag in the fifth block (i = 64) gives 140,
          // the end of that block.
          if (VagUtil.IsLoopStart(d3)) *loopStart = (i / 16) * 28;
          if (VagUtil.IsLoopEnd(d3)) *loopEnd = ((i/16)+1)*28;
          d3 += 16;
          i += 16;
        }
      }      

      d4 = d1;
      d1 = end;
      *size = (int)(d1 - d4);
      return d4;
    }
  }
}
