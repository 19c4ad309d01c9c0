// Stands in for the native audio library that SoundFiles wraps (its svag* structs): a sound is an
// array of channels, each holding 16-bit PCM frames or VAG ADPCM blocks, with loop cues.
public unsafe struct _SvagCue
{
    public int count;   // loops held
    public int* cue;    // start and end (exclusive) frame of each loop
}

public unsafe struct _SvagVoice
{
    public _SvagCue loopCue;
}

public unsafe struct _SvagInfo
{
    public int compressed;  // 0 PCM, 1 VAG, 2 VAG level 2
    public int dataBits;    // bits a PCM sample
    public int dataSize;    // frames
    public int dataFlags;   // bit 0 set: PCM samples are big-endian
    public int sampleRate;
    public void* data;
    public _SvagVoice* voice;
}

public unsafe struct _SvagInfoArray
{
    public int channels;
    public int dataSize;    // frames
    public int sampleRate;
    public _SvagInfo* infos;

    /// <summary>The codec of the data: that of the first channel.</summary>
    public int dataCodec { get { return channels > 0 ? infos[0].compressed : 0; } }
}
