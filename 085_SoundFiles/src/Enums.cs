namespace SoundFiles
{
    /// <summary>
    /// Audio encodings a converted file can carry.
    /// </summary>
    public enum Codec
    {
        PCM,
        VAG,
        VAGL2,
        ATRAC3,
        BGMV,
        BGMV_MULTI,
        // Names the bank library gives the same encodings.
        Unknown = PCM,
        MonoPcm = PCM,
        MonoVag = VAG,
        ADPCM = VAG,
        CompressedVAG = VAG
    }

    public enum FileType
    {
        WAV,
        AIFF,
        VAG,
        XVAG,
        // The type from the file name's extension.
        Unknown,
        RIFF = WAV
    }

    /// <summary>
    /// Kinds of audio filter the tool can apply.
    /// </summary>
    public enum FilterType
    {
        LowPass,
        HighPass,
        BandPass,
        BandReject
    }
}
