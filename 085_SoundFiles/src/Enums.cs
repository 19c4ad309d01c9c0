namespace SoundFiles
{
    /// <summary>
    /// Audio encodings a converted file can carry.
    /// </summary>
    public enum Codec
    {
        PCM,
        VAG,
        VAGL2
    }

    public enum FileType
    {
        WAV,
        AIFF,
        VAG,
        XVAG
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
