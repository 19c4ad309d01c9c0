// Stands in for the native audio library that SoundFiles wraps (its svag* functions), written in
// C#: loads and saves 16-bit WAV, AIFF, VAG and XVAG files (XVAG in a layout of its own, see
// LoadXvag), converts 16-bit PCM to and from VAG ADPCM, filters, normalises and resamples.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

public static unsafe class Module1
{
    const int ErrOpen = 1, ErrFormat = 2, ErrNotPcm = 3, ErrChannels = 4;
    static readonly string[] s_errors =
    {
        "No error.", "Can't open file.", "Unknown or unsupported file format.",
        "Data is not PCM.", "VAG files hold one channel.", "Unknown error."
    };
    static readonly IntPtr[] s_errorText = new IntPtr[s_errors.Length];

    // VAG ADPCM predictor coefficients, in 64ths.
    static readonly int[,] s_coefs = { { 0, 0 }, { 60, 0 }, { 115, -52 }, { 98, -55 }, { 122, -60 } };

    class BadFormatException : Exception { }

    public static sbyte* svagWave_GetError(int result)
    {
        var i = result < 0 || result >= s_errors.Length ? s_errors.Length - 1 : result;
        lock (s_errorText)
            if (s_errorText[i] == IntPtr.Zero) s_errorText[i] = Marshal.StringToHGlobalAnsi(s_errors[i]);
        return (sbyte*)s_errorText[i];
    }

    /// <summary>
    /// Unlike the C runtime free, which releases memory from malloc, this stub hands the pointer to
    /// Marshal.FreeHGlobal, so it fits only memory that came from Marshal.AllocHGlobal, as Alloc's
    /// blocks do.
    /// </summary>
    public static void free(void* p)
    {
        if (p != null) Marshal.FreeHGlobal((IntPtr)p);
    }

    static void* Alloc(int bytes)
    {
        var p = (byte*)Marshal.AllocHGlobal(Math.Max(bytes, 1));
        for (var i = 0; i < bytes; i++) p[i] = 0;
        return p;
    }

    /// <summary>A sound of the given channels, each empty PCM.</summary>
    public static _SvagInfoArray* svagWave_Create(int channels, int sampleRate)
    {
        var a = (_SvagInfoArray*)Alloc(sizeof(_SvagInfoArray));
        a->channels = channels;
        a->sampleRate = sampleRate;
        a->infos = (_SvagInfo*)Alloc(sizeof(_SvagInfo) * channels);
        for (var c = 0; c < channels; c++)
        {
            a->infos[c].voice = (_SvagVoice*)Alloc(sizeof(_SvagVoice));
            a->infos[c].dataBits = 16;
            a->infos[c].sampleRate = sampleRate;
        }
        return a;
    }

    /// <summary>Copies bytes in as a channel's data: 16-bit little-endian PCM, or VAG blocks.</summary>
    public static void svagWave_SetData(_SvagInfo* e, byte* src, int bytes, int compressed)
    {
        free(e->data);
        e->data = Alloc(bytes);
        Buffer.MemoryCopy(src, e->data, bytes, bytes);
        e->compressed = compressed;
        e->dataBits = 16;
        e->dataFlags = 0;
        e->dataSize = compressed != 0 ? bytes / 16 * 28 : bytes / 2;
    }

    public static void svagWave_Free(_SvagInfoArray* a)
    {
        for (var c = 0; c < a->channels; c++)
        {
            free(a->infos[c].data);
            free(a->infos[c].voice->loopCue.cue);
            free(a->infos[c].voice);
        }
        free(a->infos);
        free(a);
    }

    public static int svagWaveVag_Compress(_SvagInfo* e, int smartLoop)
    {
        return Compress(e, smartLoop != 0, 1);
    }

    public static int svagWaveVagL2_Compress(_SvagInfo* e, int smartLoop)
    {
        return Compress(e, smartLoop != 0, 2);
    }

    public static int svagWaveVag_Decompress(_SvagInfo* e)
    {
        return Decompress(e);
    }

    public static int svagWaveVagL2_Decompress(_SvagInfo* e)
    {
        return Decompress(e);
    }

    static int Compress(_SvagInfo* e, bool smartLoop, int level)
    {
        if (e->compressed != 0) return 0;
        int start, end;
        Loop(e, out start, out end);
        SetVag(e, Encode(Pcm(e), start, end, level == 2, smartLoop), level);
        return 0;
    }

    static int Decompress(_SvagInfo* e)
    {
        if (e->compressed == 0) return 0;
        SetPcm(e, Decode(Bytes(e)));
        return 0;
    }

    /// <summary>Applies a second-order filter once per 12 dB of attenuation asked for.</summary>
    public static int svagWave_Filter(_SvagInfo* e, int type, float atten, float freq1, float freq2, float bandwidth)
    {
        if (e->compressed != 0) return ErrNotPcm;
        var fc = (type >= 2 && freq2 > freq1) ? (freq1 + freq2) / 2 : freq1;
        var width = bandwidth > 0 ? bandwidth : Math.Abs(freq2 - freq1);
        var q = type >= 2 ? fc / Math.Max(width, 1f) : Math.Sqrt(0.5);
        var w0 = 2 * Math.PI * fc / e->sampleRate;
        var alpha = Math.Sin(w0) / (2 * q);
        var cos = Math.Cos(w0);
        double b0, b1, b2;
        switch (type)
        {
            case 0: b0 = b2 = (1 - cos) / 2; b1 = 1 - cos; break;
            case 1: b0 = b2 = (1 + cos) / 2; b1 = -(1 + cos); break;
            case 2: b0 = alpha; b1 = 0; b2 = -alpha; break;
            default: b0 = b2 = 1; b1 = -2 * cos; break;
        }
        double a0 = 1 + alpha, a1 = -2 * cos, a2 = 1 - alpha;
        var x = Pcm(e);
        var y = new double[x.Length];
        for (var i = 0; i < x.Length; i++) y[i] = x[i];
        var stages = Math.Min(8, Math.Max(1, (int)Math.Ceiling(atten / 12)));
        for (var s = 0; s < stages; s++)
        {
            double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
            for (var i = 0; i < y.Length; i++)
            {
                var v = (b0 * y[i] + b1 * x1 + b2 * x2 - a1 * y1 - a2 * y2) / a0;
                x2 = x1; x1 = y[i]; y2 = y1; y1 = v;
                y[i] = v;
            }
        }
        for (var i = 0; i < x.Length; i++) x[i] = Clamp16((int)Math.Round(y[i]));
        SetPcm(e, x);
        return 0;
    }

    /// <summary>
    /// Scales every channel so the peak is percent of full scale. With clipPercent above zero,
    /// only a peak above clipPercent of full scale is scaled. No flags are defined.
    /// </summary>
    public static int svagWave_Normalize(_SvagInfoArray* a, int percent, int clipPercent, int flags)
    {
        var peak = 0;
        for (var c = 0; c < a->channels; c++)
        {
            if (a->infos[c].compressed != 0) return ErrNotPcm;
            foreach (var s in Pcm(&a->infos[c])) peak = Math.Max(peak, Math.Abs((int)s));
        }
        if (peak == 0 || (clipPercent > 0 && peak <= 32767.0 * clipPercent / 100)) return 0;
        var scale = 32767.0 * percent / 100 / peak;
        for (var c = 0; c < a->channels; c++)
        {
            var x = Pcm(&a->infos[c]);
            for (var i = 0; i < x.Length; i++) x[i] = Clamp16((int)Math.Round(x[i] * scale));
            SetPcm(&a->infos[c], x);
        }
        return 0;
    }

    /// <summary>
    /// Stretches a PCM channel by ratio (linear interpolation). The loop start scales, and the
    /// loop length scales on its own, so a length that ratio makes whole stays whole.
    /// </summary>
    public static int svagWave_Resample(_SvagInfo* e, double ratio)
    {
        if (e->compressed != 0) return ErrNotPcm;
        var x = Pcm(e);
        var y = new short[(int)Math.Round(x.Length * ratio)];
        for (var i = 0; i < y.Length; i++)
        {
            var p = i / ratio;
            var j = (int)p;
            var a = j < x.Length ? x[j] : 0;
            var b = j + 1 < x.Length ? x[j + 1] : a;
            y[i] = Clamp16((int)Math.Round(a + (b - a) * (p - j)));
        }
        SetPcm(e, y);
        var cue = e->voice->loopCue;
        for (var n = 0; n < cue.count; n++)
        {
            var start = (int)Math.Round(cue.cue[2 * n] * ratio);
            cue.cue[2 * n + 1] = start + (int)Math.Round((cue.cue[2 * n + 1] - cue.cue[2 * n]) * ratio);
            cue.cue[2 * n] = start;
        }
        return 0;
    }

    /// <summary>Loads a WAV (type 0), AIFF (1), VAG (2) or XVAG (3) file; AIFF samples stay big-endian.</summary>
    public static int svagWave_Load(string path, int type, _SvagInfoArray** result)
    {
        try
        {
            var bytes = File.ReadAllBytes(path);
            switch (type)
            {
                case 0: *result = LoadWav(bytes); return 0;
                case 1: *result = LoadAiff(bytes); return 0;
                case 2: *result = LoadVag(bytes); return 0;
                case 3: *result = LoadXvag(bytes); return 0;
                default: return ErrFormat;
            }
        }
        catch (IOException) { return ErrOpen; }
        catch (UnauthorizedAccessException) { return ErrOpen; }
        catch (BadFormatException) { return ErrFormat; }
        catch (ArgumentException) { return ErrFormat; }
    }

    /// <summary>Saves as WAV (type 0), AIFF (1), VAG (2) or XVAG (3), converting the data as each needs.</summary>
    public static int svagWave_Save(_SvagInfoArray* a, string path, int type)
    {
        byte[] bytes;
        switch (type)
        {
            case 0: bytes = SaveWav(a); break;
            case 1: bytes = SaveAiff(a); break;
            case 2:
                if (a->channels != 1) return ErrChannels;
                bytes = SaveVag(a, Path.GetFileNameWithoutExtension(path));
                break;
            case 3: bytes = SaveXvag(a); break;
            default: return ErrFormat;
        }
        try { File.WriteAllBytes(path, bytes); }
        catch (IOException) { return ErrOpen; }
        catch (UnauthorizedAccessException) { return ErrOpen; }
        return 0;
    }

    #region Channel data

    static bool Loop(_SvagInfo* e, out int start, out int end)
    {
        var cue = e->voice->loopCue;
        start = cue.count > 0 ? cue.cue[0] : -1;
        end = cue.count > 0 ? cue.cue[1] : -1;
        return start >= 0 && end > start;
    }

    static void SetLoop(_SvagInfo* e, int start, int end)
    {
        free(e->voice->loopCue.cue);
        e->voice->loopCue.cue = (int*)Alloc(8);
        e->voice->loopCue.cue[0] = start;
        e->voice->loopCue.cue[1] = end;
        e->voice->loopCue.count = 1;
    }

    /// <summary>A channel's samples in host order, decoded first when compressed.</summary>
    static short[] Pcm(_SvagInfo* e)
    {
        if (e->compressed != 0) return Decode(Bytes(e));
        var x = new short[e->dataSize];
        Marshal.Copy((IntPtr)e->data, x, 0, x.Length);
        if ((e->dataFlags & 1) != 0)
            for (var i = 0; i < x.Length; i++) x[i] = (short)((ushort)x[i] >> 8 | (ushort)x[i] << 8);
        return x;
    }

    static void SetPcm(_SvagInfo* e, short[] x)
    {
        fixed (short* p = x) svagWave_SetData(e, (byte*)p, x.Length * 2, 0);
    }

    static byte[] Bytes(_SvagInfo* e)
    {
        var b = new byte[e->dataSize / 28 * 16];
        Marshal.Copy((IntPtr)e->data, b, 0, b.Length);
        return b;
    }

    static void SetVag(_SvagInfo* e, byte[] b, int level)
    {
        fixed (byte* p = b) svagWave_SetData(e, p, b.Length, level);
    }

    static short Clamp16(int v)
    {
        return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, v));
    }

    #endregion

    #region VAG ADPCM

    /// <summary>
    /// Encodes 28 samples a 16-byte block. Level 1 picks the filter with the smallest predicted
    /// peak; level 2 tries every filter and shift for the least error. A smart loop starts the loop
    /// block on filter 0, so it decodes the same on every pass.
    /// </summary>
    static byte[] Encode(short[] pcm, int loopStart, int loopEnd, bool level2, bool smartLoop)
    {
        var blocks = (pcm.Length + 27) / 28;
        var vag = new byte[blocks * 16];
        var looping = loopStart >= 0 && loopEnd > loopStart;
        int startBlock = loopStart / 28, endBlock = (loopEnd - 1) / 28;
        int s1 = 0, s2 = 0, o1 = 0, o2 = 0;
        var x = new int[28];
        for (var b = 0; b < blocks; b++)
        {
            for (var i = 0; i < 28; i++) x[i] = b * 28 + i < pcm.Length ? pcm[b * 28 + i] : 0;
            var filters = smartLoop && looping && b == startBlock ? 1 : 5;
            int bestFilter = 0, bestShift = 12;
            var bestErr = long.MaxValue;
            for (var f = 0; f < filters; f++)
            {
                if (level2)
                {
                    for (var sh = 12; sh >= 0; sh--)
                    {
                        int t1 = s1, t2 = s2;
                        var err = Quantize(x, f, sh, ref t1, ref t2, null, 0);
                        if (err < bestErr) { bestErr = err; bestFilter = f; bestShift = sh; }
                    }
                    continue;
                }
                int p1 = o1, p2 = o2, peak = 0;
                for (var i = 0; i < 28; i++)
                {
                    peak = Math.Max(peak, Math.Abs(x[i] - ((p1 * s_coefs[f, 0] + p2 * s_coefs[f, 1] + 32) >> 6)));
                    p2 = p1; p1 = x[i];
                }
                if (peak < bestErr) { bestErr = peak; bestFilter = f; }
            }
            if (!level2)
            {
                var k = 0;
                while (k < 12 && (7 << k) < bestErr) k++;
                bestShift = 12 - k;
            }
            vag[b * 16] = (byte)(bestShift | bestFilter << 4);
            if (looping)
                vag[b * 16 + 1] = (byte)(b == startBlock ? 6 : b == endBlock ? 3 : b > startBlock && b < endBlock ? 2 : 0);
            Quantize(x, bestFilter, bestShift, ref s1, ref s2, vag, b * 16 + 2);
            o1 = x[27]; o2 = x[26];
        }
        return vag;
    }

    /// <summary>Quantizes a block from the decoder's state; returns the squared error.</summary>
    static long Quantize(int[] x, int f, int shift, ref int s1, ref int s2, byte[] vag, int offset)
    {
        long err = 0;
        var step = 1 << (12 - shift);
        for (var i = 0; i < 28; i++)
        {
            var pred = (s1 * s_coefs[f, 0] + s2 * s_coefs[f, 1] + 32) >> 6;
            var n = Math.Max(-8, Math.Min(7, (int)Math.Round((x[i] - pred) / (double)step)));
            int d = Clamp16(n * step + pred);
            err += (long)(x[i] - d) * (x[i] - d);
            s2 = s1; s1 = d;
            if (vag != null) vag[offset + i / 2] |= (byte)((n & 15) << ((i & 1) * 4));
        }
        return err;
    }

    static short[] Decode(byte[] vag)
    {
        var pcm = new short[vag.Length / 16 * 28];
        int s1 = 0, s2 = 0;
        for (var b = 0; b < vag.Length / 16; b++)
        {
            var shift = vag[b * 16] & 15;
            var f = vag[b * 16] >> 4;
            if (f > 4) f = 0;
            for (var i = 0; i < 28; i++)
            {
                var n = (sbyte)(vag[b * 16 + 2 + i / 2] << (4 - (i & 1) * 4)) >> 4;
                var d = Clamp16(((n << 12) >> shift) + ((s1 * s_coefs[f, 0] + s2 * s_coefs[f, 1] + 32) >> 6));
                pcm[b * 28 + i] = d;
                s2 = s1; s1 = d;
            }
        }
        return pcm;
    }

    #endregion

    #region Files

    static string Tag(byte[] b, int at)
    {
        return at + 4 <= b.Length ? Encoding.ASCII.GetString(b, at, 4) : "";
    }

    static int Be(byte[] b, int at, int bytes)
    {
        var v = 0;
        for (var i = 0; i < bytes; i++) v = v << 8 | b[at + i];
        return v;
    }

    static void PutBe(BinaryWriter w, long v, int bytes)
    {
        for (var i = bytes - 1; i >= 0; i--) w.Write((byte)(v >> (8 * i)));
    }

    static _SvagInfoArray* FromSamples(short[][] ch, int rate, int loopStart, int loopEnd, int flags)
    {
        var a = svagWave_Create(ch.Length, rate);
        for (var c = 0; c < ch.Length; c++)
        {
            SetPcm(&a->infos[c], ch[c]);
            a->infos[c].dataFlags = flags;
        }
        a->dataSize = ch.Length > 0 ? ch[0].Length : 0;
        if (ch.Length > 0 && loopStart >= 0 && loopEnd > loopStart) SetLoop(a->infos, loopStart, loopEnd);
        return a;
    }

    static short[][] Split(byte[] data, int at, int bytes, int channels, int bits, bool bigEndian)
    {
        var size = bits / 8;
        if (channels <= 0 || (bits != 8 && bits != 16)) throw new BadFormatException();
        var frames = Math.Min(bytes, data.Length - at) / (channels * size);
        var ch = new short[channels][];
        for (var c = 0; c < channels; c++)
        {
            ch[c] = new short[frames];
            for (var i = 0; i < frames; i++)
            {
                var p = at + (i * channels + c) * size;
                // 8-bit WAV is unsigned, 8-bit AIFF signed; 16-bit keeps the file's byte order.
                ch[c][i] = bits == 8 ? (short)((bigEndian ? (sbyte)data[p] : data[p] - 128) << 8)
                                     : (short)(data[p] | data[p + 1] << 8);
            }
        }
        return ch;
    }

    static _SvagInfoArray* LoadWav(byte[] b)
    {
        if (Tag(b, 0) != "RIFF" || Tag(b, 8) != "WAVE") throw new BadFormatException();
        int channels = 0, rate = 0, bits = 0, dataAt = -1, dataSize = 0, loopStart = -1, loopEnd = -1;
        for (var at = 12; at + 8 <= b.Length; )
        {
            var size = BitConverter.ToInt32(b, at + 4);
            switch (Tag(b, at))
            {
                case "fmt ":
                    if (BitConverter.ToInt16(b, at + 8) != 1) throw new BadFormatException();
                    channels = BitConverter.ToInt16(b, at + 10);
                    rate = BitConverter.ToInt32(b, at + 12);
                    bits = BitConverter.ToInt16(b, at + 22);
                    break;
                case "data": dataAt = at + 8; dataSize = size; break;
                case "smpl":
                    if (BitConverter.ToInt32(b, at + 36) > 0)
                    {
                        loopStart = BitConverter.ToInt32(b, at + 52);
                        loopEnd = BitConverter.ToInt32(b, at + 56) + 1;
                    }
                    break;
            }
            at += 8 + size + (size & 1);
        }
        if (dataAt < 0) throw new BadFormatException();
        return FromSamples(Split(b, dataAt, dataSize, channels, bits, false), rate, loopStart, loopEnd, 0);
    }

    static byte[] SaveWav(_SvagInfoArray* a)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        var frames = Frames(a);
        int start, end;
        var looping = Loop(a->infos, out start, out end);
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        w.Write(0);
        w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)a->channels); w.Write(a->sampleRate);
        w.Write(a->sampleRate * a->channels * 2); w.Write((short)(a->channels * 2)); w.Write((short)16);
        if (looping)
        {
            w.Write(Encoding.ASCII.GetBytes("smpl"));
            w.Write(60);
            w.Write(new byte[28]);
            w.Write(1); w.Write(0); w.Write(0); w.Write(0);
            w.Write(start); w.Write(end - 1); w.Write(0); w.Write(0);
        }
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(frames[0].Length * a->channels * 2);
        for (var i = 0; i < frames[0].Length; i++)
            for (var c = 0; c < a->channels; c++) w.Write(frames[c][i]);
        w.Flush();
        var bytes = ms.ToArray();
        BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
        return bytes;
    }

    static short[][] Frames(_SvagInfoArray* a)
    {
        var ch = new short[a->channels][];
        for (var c = 0; c < a->channels; c++) ch[c] = Pcm(&a->infos[c]);
        return ch;
    }

    static _SvagInfoArray* LoadAiff(byte[] b)
    {
        if (Tag(b, 0) != "FORM" || Tag(b, 8) != "AIFF") throw new BadFormatException();
        int channels = 0, bits = 0, rate = 0, dataAt = -1, dataSize = 0, startMark = -1, endMark = -1;
        var marks = new System.Collections.Generic.Dictionary<int, int>();
        for (var at = 12; at + 8 <= b.Length; )
        {
            var size = Be(b, at + 4, 4);
            var p = at + 8;
            switch (Tag(b, at))
            {
                case "COMM":
                    channels = Be(b, p, 2);
                    bits = Be(b, p + 6, 2);
                    var shift = 16383 + 63 - (Be(b, p + 8, 2) & 0x7FFF);
                    var mantissa = (ulong)(uint)Be(b, p + 10, 4) << 32 | (uint)Be(b, p + 14, 4);
                    rate = shift >= 0 && shift < 64 ? (int)(mantissa >> shift) : 0;
                    break;
                case "SSND": dataAt = p + 8 + Be(b, p, 4); dataSize = size - 8; break;
                case "MARK":
                    for (int n = Be(b, p, 2), q = p + 2; n > 0; n--)
                    {
                        marks[Be(b, q, 2)] = Be(b, q + 2, 4);
                        q += 6 + ((b[q + 6] + 2) & ~1);
                    }
                    break;
                case "INST":
                    if (Be(b, p + 8, 2) != 0) { startMark = Be(b, p + 10, 2); endMark = Be(b, p + 12, 2); }
                    break;
            }
            at += 8 + size + (size & 1);
        }
        if (dataAt < 0) throw new BadFormatException();
        int loopStart = -1, loopEnd = -1;
        if (marks.ContainsKey(startMark) && marks.ContainsKey(endMark)) { loopStart = marks[startMark]; loopEnd = marks[endMark]; }
        return FromSamples(Split(b, dataAt, dataSize, channels, bits, true), rate, loopStart, loopEnd, bits == 16 ? 1 : 0);
    }

    static byte[] SaveAiff(_SvagInfoArray* a)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        var frames = Frames(a);
        int start, end;
        var looping = Loop(a->infos, out start, out end);
        w.Write(Encoding.ASCII.GetBytes("FORM"));
        w.Write(0);
        w.Write(Encoding.ASCII.GetBytes("AIFFCOMM"));
        PutBe(w, 18, 4); PutBe(w, a->channels, 2); PutBe(w, frames[0].Length, 4); PutBe(w, 16, 2);
        var exp = 16383 + 63;
        var mantissa = (ulong)a->sampleRate;
        while (mantissa != 0 && (mantissa & 0x8000000000000000UL) == 0) { mantissa <<= 1; exp--; }
        PutBe(w, mantissa == 0 ? 0 : exp, 2); PutBe(w, (long)mantissa, 8);
        if (looping)
        {
            w.Write(Encoding.ASCII.GetBytes("MARK"));
            PutBe(w, 2 + 2 * 8, 4); PutBe(w, 2, 2);
            PutBe(w, 1, 2); PutBe(w, start, 4); PutBe(w, 0, 2);
            PutBe(w, 2, 2); PutBe(w, end, 4); PutBe(w, 0, 2);
            w.Write(Encoding.ASCII.GetBytes("INST"));
            PutBe(w, 20, 4); PutBe(w, 0x3C00007F017F, 6); PutBe(w, 0, 2);
            PutBe(w, 1, 2); PutBe(w, 1, 2); PutBe(w, 2, 2); PutBe(w, 0, 6);
        }
        w.Write(Encoding.ASCII.GetBytes("SSND"));
        PutBe(w, 8 + frames[0].Length * a->channels * 2, 4); PutBe(w, 0, 8);
        for (var i = 0; i < frames[0].Length; i++)
            for (var c = 0; c < a->channels; c++) PutBe(w, frames[c][i], 2);
        w.Flush();
        var bytes = ms.ToArray();
        for (var i = 0; i < 4; i++) bytes[4 + i] = (byte)((bytes.Length - 8) >> (24 - 8 * i));
        return bytes;
    }

    /// <summary>A VAG file: a 48-byte big-endian header, then the ADPCM blocks as they stand.</summary>
    static _SvagInfoArray* LoadVag(byte[] b)
    {
        if (Tag(b, 0) != "VAGp" || b.Length < 48) throw new BadFormatException();
        var size = Math.Min(Be(b, 12, 4), b.Length - 48) / 16 * 16;
        var a = svagWave_Create(1, Be(b, 16, 4));
        fixed (byte* p = b) svagWave_SetData(a->infos, p + 48, size, 1);
        a->dataSize = a->infos->dataSize;
        return a;
    }

    /// <summary>Encodes PCM first; writes a silent lead-in block and a lead-out block.</summary>
    static byte[] SaveVag(_SvagInfoArray* a, string name)
    {
        int start, end;
        Loop(a->infos, out start, out end);
        var data = a->infos->compressed != 0 ? Bytes(a->infos) : Encode(Pcm(a->infos), start, end, false, false);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("VAGp"));
        PutBe(w, 0x20, 4); PutBe(w, 0, 4); PutBe(w, data.Length + 32, 4); PutBe(w, a->sampleRate, 4);
        w.Write(new byte[12]);
        var title = new byte[16];
        Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, 15), title, 0);
        w.Write(title);
        w.Write(new byte[16]);
        w.Write(data);
        w.Write(new byte[] { 0, 7 });
        w.Write(new byte[14]);
        w.Flush();
        return ms.ToArray();
    }

    /// <summary>
    /// An XVAG file: a 32-byte big-endian header ("XVAG", header size, channels, sample rate,
    /// codec 1 or 2, interleave, bytes a channel, 0), then the channels' VAG blocks taken in turn,
    /// interleave bytes of each. Each channel starts with a silent lead-in block and ends with a
    /// lead-out block, as in a VAG file, and carries the loop in its block flags.
    /// </summary>
    static _SvagInfoArray* LoadXvag(byte[] b)
    {
        if (Tag(b, 0) != "XVAG" || b.Length < 32) throw new BadFormatException();
        int at = Be(b, 4, 4), channels = Be(b, 8, 4), codec = Be(b, 16, 4), interleave = Be(b, 20, 4), size = Be(b, 24, 4);
        if (channels <= 0 || codec < 1 || codec > 2 || interleave <= 0 || interleave % 16 != 0 || size % interleave != 0
            || at + (long)size * channels > b.Length) throw new BadFormatException();
        var a = svagWave_Create(channels, Be(b, 12, 4));
        var data = new byte[size];
        for (var c = 0; c < channels; c++)
        {
            for (var k = 0; k < size / interleave; k++)
                Buffer.BlockCopy(b, at + (k * channels + c) * interleave, data, k * interleave, interleave);
            fixed (byte* p = data) svagWave_SetData(&a->infos[c], p, size, codec);
        }
        a->dataSize = a->infos->dataSize;
        return a;
    }

    /// <summary>Encodes PCM channels first, each with the first channel's loop; one block an interleave.</summary>
    static byte[] SaveXvag(_SvagInfoArray* a)
    {
        int start, end;
        Loop(a->infos, out start, out end);
        var codec = a->infos->compressed != 0 ? a->infos->compressed : 1;
        var size = 0;
        var ch = new byte[a->channels][];
        for (var c = 0; c < a->channels; c++)
        {
            var e = &a->infos[c];
            ch[c] = e->compressed != 0 ? Bytes(e) : Encode(Pcm(e), start, end, false, false);
            size = Math.Max(size, ch[c].Length + 32);
        }
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("XVAG"));
        PutBe(w, 32, 4); PutBe(w, a->channels, 4); PutBe(w, a->sampleRate, 4);
        PutBe(w, codec, 4); PutBe(w, 16, 4); PutBe(w, size, 4); PutBe(w, 0, 4);
        for (var k = 0; k < size / 16; k++)
            for (var c = 0; c < a->channels; c++)
            {
                var block = new byte[16];
                if (k > 0 && k - 1 < ch[c].Length / 16) Buffer.BlockCopy(ch[c], (k - 1) * 16, block, 0, 16);
                else if (k == size / 16 - 1) block[1] = 7;
                w.Write(block);
            }
        w.Flush();
        return ms.ToArray();
    }

    #endregion
}
