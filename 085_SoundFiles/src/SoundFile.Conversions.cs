/*
 * Builds the sound's native wave data (m_infos), either from one byte array per channel or by
 * loading a file through Module1. VAG data is trimmed to its used blocks. A single loop cue is
 * kept on channel 0's first voice and read back by the loop properties. Resample and AlignLoops
 * change the rate and move that loop onto a sample alignment, while Save and GetData hand the data
 * back out. Every member reads or writes the shared m_infos structure, and the finalizer calls
 * Dispose(false).
 */
using System;
using System.Runtime.InteropServices;

namespace SoundFiles {
  public partial class SoundFile {
    ~SoundFile() {
      Dispose(false);
    }

    /// <summary>
    /// Each data[c] is one channel, so data.Length sets the channel count passed to
    /// svagWave_Create.
    /// </summary>
    private unsafe void Init(byte[][] data, int sampleRate, Codec codec) {
      if (codec != Codec.PCM && codec != Codec.VAG && codec != Codec.VAGL2)
        throw new ApplicationException("Can't convert " + codec + " data.");
      m_infos = Module1.svagWave_Create(data.Length, sampleRate);
      for (var c = 0; c < data.Length; c++) {
        fixed (byte* p = data[c]) Module1.svagWave_SetData(&m_infos->infos[c], p, data[c].Length, (int)codec);
      }
      // The overall size is taken from channel 0, and is 0 when there are no channels.
      m_infos->dataSize = data.Length > 0 ? m_infos->infos[0].dataSize : 0;
      if (codec != Codec.PCM) TrimVag();
    }

    private unsafe void Init(string path, FileType fileType) {
      _SvagInfoArray* infos;
      var r = Module1.svagWave_Load(path, (int)fileType, &infos);
      if (0 != r) throw new ApplicationException(GetSvagError(r));
      m_infos = infos;
      SetByteOrder(true);
      if (DataCodec != Codec.PCM) TrimVag();
    }

    /// <summary>
    /// Drops the lead-in and lead-out blocks of VAG data and reads its loop from the block flags.
    /// </summary>
    private unsafe void TrimVag() {
      for (var c = 0; c < m_infos->channels; c++) {
        var e = &m_infos->infos[c];
        // Converts the sample count to bytes: each 16-byte VAG block holds 28 samples, so 56
        // samples become 2 blocks, or 32 bytes. ParseVag narrows size through the pointer and
        // returns the first kept block, or null.
        int size = e->dataSize / 28 * 16, loopStart, loopEnd;
        var start = ParseVag((byte*)e->data, &size, &loopStart, &loopEnd);
        if (start == null) throw new ApplicationException("Bad VAG data.");
        // Moves the kept blocks to the start of the buffer so that e->data again points at the
        // first kept block.
        Buffer.MemoryCopy(start, e->data, size, size);
        // Converts back to samples: 32 bytes are 2 blocks, or 56 samples.
        e->dataSize = size / 16 * 28;
        // Only channel 0's flags set the loop, and only when 0 ≤ loopStart < loopEnd.
        if (c == 0 && loopStart >= 0 && loopEnd > loopStart) SetLoopCue(loopStart, loopEnd);
      }
      m_infos->dataSize = m_infos->channels > 0 ? m_infos->infos[0].dataSize : 0;
    }

    private unsafe void SetLoopCue(int loopStart, int loopEnd) {
      ClearLoopCue();
      var cue = &m_infos->infos[0].voice[0].loopCue;
      // The cue holds one start/end pair in two ints on the unmanaged heap; count 1 marks it
      // present.
      cue->cue = (int*)Marshal.AllocHGlobal(2 * sizeof(int));
      cue->cue[0] = loopStart;
      cue->cue[1] = loopEnd;
      cue->count = 1;
    }

    public unsafe int LoopStart {
      // Gives -1 when no cue is set, which makes Looping false.
      get { var cue = m_infos->infos[0].voice[0].loopCue; return cue.count > 0 ? cue.cue[0] : -1; }
    }

    public unsafe int LoopEnd {
      get { var cue = m_infos->infos[0].voice[0].loopCue; return cue.count > 0 ? cue.cue[1] : -1; }
    }

    public bool Looping { get { return LoopStart >= 0 && LoopEnd > LoopStart; } }

    public unsafe void Save(string filename, FileType type) {
      if (type == FileType.Unknown) {
        var t = GetFileType(filename);
        if (null == t) throw new ApplicationException("Unknown format.");
        type = (FileType)t;
      }
      var r = Module1.svagWave_Save(m_infos, filename, (int)type);
      if (0 != r) throw new ApplicationException(GetSvagError(r));
    }

    /// <summary>
    /// Resamples to sampleRate. With alignSamples, a loop's length is made a multiple of it by
    /// moving the rate, unless that moves it more than tolerance percent; the loop is then moved
    /// onto the alignment.
    /// </summary>
    public unsafe void Resample(int sampleRate, float tolerance, int alignSamples) {
      if (DataCodec != Codec.PCM) throw new ApplicationException("Can't resample compressed data.");
      var ratio = (double)sampleRate / SampleRate;
      if (alignSamples > 0 && Looping) {
        var length = LoopEnd - LoopStart;
        var aligned = Math.Max(Align((int)Math.Round(length * ratio), alignSamples), alignSamples);
        // The aligned ratio is accepted only within tolerance percent of the requested ratio. For
        // example, with ratio 2, tolerance 1 and length 1000, an aligned length of 2016 gives
        // 2.016; the difference of 0.016 is within 0.02, so 2.016 is used.
        if (Math.Abs((double)aligned / length - ratio) <= ratio * tolerance / 100) ratio = (double)aligned / length;
      }
      if (ratio != 1) {
        for (var i = 0; i < m_infos->channels; i++) {
          var r = Module1.svagWave_Resample(&m_infos->infos[i], ratio);
          if (0 != r) throw new ApplicationException(GetSvagError(r));
          // SampleRate is still the old rate here, because it is updated only after the loop, so
          // every channel gets the same new rate.
          m_infos->infos[i].sampleRate = (int)Math.Round(SampleRate * ratio);
        }
        m_infos->dataSize = m_infos->infos[0].dataSize;
        SampleRate = (int)Math.Round(SampleRate * ratio);
      }
      // Runs even when the rate was left unchanged.
      if (alignSamples > 0) AlignLoops(alignSamples);
    }

    public void AlignLoops(int alignment) {
      if (Looping) SetLoopCue(Align(LoopStart, alignment), Align(LoopEnd, alignment));
    }

    /// <summary>Drops the frames after the loop end.</summary>
    public unsafe void TrimLoop() {
      // Does nothing when there is no loop, or when the loop end is already at or past the last
      // frame.
      if (!Looping || LoopEnd >= Frames) return;
      for (var i = 0; i < m_infos->channels; i++) m_infos->infos[i].dataSize = LoopEnd;
      m_infos->dataSize = LoopEnd;
    }

    /// <summary>A channel's data: 16-bit little-endian PCM, or VAG blocks.</summary>
    public unsafe byte[] GetData(int channel) {
      var e = &m_infos->infos[channel];
      // The byte count is samples × bits / 8 for PCM, and samples / 28 × 16 for VAG. For example,
      // 56 samples are 112 bytes at 16 bits, or 32 bytes as VAG.
      var data = new byte[e->compressed == 0 ? e->dataSize * e->dataBits / 8 : e->dataSize / 28 * 16];
      Marshal.Copy((IntPtr)e->data, data, 0, data.Length);
      return data;
    }
  }
}
