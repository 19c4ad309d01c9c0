/*
 * Holds one channel of audio data with its codec, sample rate, source path and loop points. It can
 * build itself from a sound file or write itself back out to one. Create opens a file and makes
 * one instance per channel. The constructor records a CRC of the data and reads the frame count by
 * wrapping the bytes in a SoundFile.
 */
using System;
using SoundFiles;
using Pridaren.Pipelines;
using Pridaren.Utilities;

namespace Banks
{
    public class WaveformSource
    {
        private byte[] m_data;
        private Codec m_codec;
        private int m_sampleRate;
        private string m_path;
        private int m_channel;
        private Loop m_loop;
        private UInt32 m_crc;
        private int m_frames;

        public WaveformSource(byte[] data, Codec codec, int sampleRate, string sourcePath, int sourceChannel)
            : this(data, codec, sampleRate, sourcePath, sourceChannel, default(Loop))
        {
        }

        public WaveformSource(byte[] data, Codec codec, int sampleRate, string sourcePath, int sourceChannel, Loop loop)
        {
            m_data = data;
            m_codec = codec;
            m_sampleRate = sampleRate;
            m_path = sourcePath;
            m_channel = sourceChannel;
            m_loop = loop;
            // Crc and Frames are computed once here from the array as passed; the array reference
            // is kept, not copied.
            m_crc = Crc32.Calculate(data);

            using (SoundFile sf = new SoundFile(data, sampleRate, codec))
            {
                m_frames = sf.Frames;
            }
        }

        public static WaveformSource[] Create(string path)
        {
            using (SoundFile sf = new SoundFile(path))
            {
                var sources = new WaveformSource[sf.Channels];
                // A file with N channels yields N sources, each tagged with its channel index c
                // and the file's shared loop points.
                for (int c = 0; c < sf.Channels; c++)
                {
                    sources[c] = new WaveformSource(sf.GetData(c), sf.DataCodec, sf.SampleRate, path, c, new Loop(sf.LoopStart, sf.LoopEnd));
                }
                return sources;
            }
        }

        public void Export(string path)
        {
            // The SoundFile is rebuilt from the stored bytes, rate and codec, the same inputs the
            // constructor used for the frame count.
            using (SoundFile sf = new SoundFile(m_data, m_sampleRate, m_codec))
            {
                // loop points can only be added to non-compressed data
                if (this.Looping && m_codec != Codec.ADPCM && m_codec != Codec.ATRAC3)
                {
                    sf.SetLoop(m_loop.Start, m_loop.End);
                }
                sf.Save(path);
            }
        }

        internal byte[] Data { get { return m_data; } }
        public uint Crc { get { return m_crc; } }
        public int SampleRate { get { return m_sampleRate; } }
        public Codec Codec { get { return m_codec; } }

        public int Frames { get { return m_frames; } }

        /// <summary>
        /// Float division: 44100 frames at 22050 Hz gives 2.0 seconds. A zero sample rate gives
        /// infinity, or NaN when there are also no frames.
        /// </summary>
        public float Duration { get { return (float)m_frames / m_sampleRate; } }

        public string SourcePath { get { return m_path; } }
        public int SourceChannel { get { return m_channel; } }

        public Loop Loop { get { return m_loop; } }
        public bool Looping { get { return !m_loop.IsEmpty; } }
    }
}
