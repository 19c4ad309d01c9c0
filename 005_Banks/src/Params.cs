/*
 * Wraps one channel of source audio as an editable bank asset and turns it, on demand, into
 * processed byte blocks per output codec. Setting a property replaces the field, drops every
 * cached export if the value really changed, and raises PropertySet. Each getter that needs output
 * (Process, GetSize, GetSampleRate, GetFrames, GetLoop) calls GetCache, which builds a block with
 * CreateSoundFile and Cache the first time a codec is requested. XML reading and writing are gated
 * by file version, so reader and writer must visit the same elements in the same order. Three
 * grain kinds follow (plugin, random play, noise), each keeping its runtime type, payload size,
 * payload bytes and XML elements consistent with one another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Pridaren.Editors.PropertyEditing;
using SoundFiles;
using Pridaren.Utilities;

namespace Banks
{
    /// <summary>
    /// When the source is VAG-coded, most processing setters throw, so the source's own rate and
    /// coding are used as they are.
    /// </summary>
    public class Waveform : PropertyOwnerBase, IAsset, IReferenceable
    {
        public event EventHandler<PropertySetEventArgs> PropertySet;
        public event EventHandler ReferenceCountChanged;

        /// <summary>
        /// Stores an exported version of this waveform, including data, size, loop setup, and frame count.
        /// </summary>
        class ExportCache
        {
            public readonly byte[] Data;
            public readonly int Size;
            public readonly int SampleRate;
            public readonly Loop Loop;
            public readonly int Frames;

            public ExportCache(byte[] data, int size, int sampleRate, Loop loop, int frames)
            {
                Data = data;
                Size = size;
                SampleRate = sampleRate;
                Loop = loop;
                Frames = frames;
            }
        };

        string m_name = "";

        Bank m_bank;
        WaveformSource m_src;

        int m_desiredSampleRate;
        Codec m_codec;
        /// <summary>
        /// Negative means no normalization. CreateSoundFile normalizes only when this is 0 or more.
        /// The setter caps it at 100 but sets no lower bound.
        /// </summary>
        int m_normalization = -1;
        bool m_smartLoop = false;
        /// <summary>
        /// Null means the source's own loop applies; see the Loop property.
        /// </summary>
        Loop? m_loopOverride = null;
        bool m_resampleToAlign = true;

        /// <summary>
        /// Indexed by the integer value of the target codec. ClearCache empties the Unknown, VAG
        /// and CompressedVAG slots, and GetCache fills a slot lazily.
        /// </summary>
        ExportCache[] m_cache = new ExportCache[3];
        /// <summary>
        /// Changed only by AddRef and RemoveRef; a copy starts again at zero.
        /// </summary>
        int m_refs;

        /// <summary>
        /// Shared by every waveform. It is read only in the source constructor, and only for
        /// sources whose codec is Unknown, so changing it does not affect existing waveforms.
        /// </summary>
        static Codec s_defaultCodec;

        /// <summary>
        /// The name comes from the file name part of the source path. Resample-to-align starts on
        /// only for Unknown (PCM) sources, since the VAG setters reject alignment changes.
        /// </summary>
        public Waveform(WaveformSource data)
        {
            m_name = Path.GetFileName(data.SourcePath);

            m_src = data;
            m_desiredSampleRate = data.SampleRate;
            if (data.Codec == Codec.Unknown)
                m_codec = s_defaultCodec;
            else
                m_codec = data.Codec;

            m_resampleToAlign = data.Codec == Codec.Unknown;
        }
        /// <summary>
        /// Reuses the same source object and copies the cached export references into a fresh
        /// array, so the copy does not reprocess until one of its own settings changes. Bank, event
        /// handlers and the reference count are not carried over.
        /// </summary>
        public Waveform(Waveform other)
        {
            m_name = other.m_name;

            m_src = other.m_src;
            m_desiredSampleRate = other.m_desiredSampleRate;
            m_codec = other.m_codec;
            for (int i = 0; i < m_cache.Length; i++)
                m_cache[i] = other.m_cache[i];
            m_normalization = other.m_normalization;
            m_resampleToAlign = other.m_resampleToAlign;
            m_smartLoop = other.m_smartLoop;
            m_loopOverride = other.m_loopOverride;
            m_refs = 0;
        }
        public IAsset Clone()
        {
            return new Waveform(this);
        }

        public override string ToString()
        {
            return m_name;
        }

        public static bool CanCreate(string path)
        {
            return SoundFile.CanRead(path);
        }
        /// <summary>
        /// Makes one waveform per channel that WaveformSource.Create returns. A mono file keeps the
        /// bare file name, stereo gets " L" and " R", and three or more channels get " 0", " 1", "
        /// 2" and so on. For example, "step.wav" with two channels gives "step.wav L" and "step.wav
        /// R".
        /// </summary>
        public static Waveform[] Create(string path)
        {
            string name = Path.GetFileName(path);

            var srcs = WaveformSource.Create(path);
            var result = new Waveform[srcs.Length];
            for (int i = 0; i < srcs.Length; i++)
            {
                string postfix = name;
                if (srcs.Length == 2)
                    postfix = postfix + " " + (i == 0 ? "L" : "R");
                else if (srcs.Length > 2)
                    postfix = postfix + " " + i.ToString();
                result[i] = new Waveform(srcs[i]);
                result[i].Name = postfix;
            }
            return result;
        }
        /// <summary>
        /// Falls back to channel 0 when the file now has fewer channels, for example a
        /// right-channel waveform reloaded from a mono file. Assigning through Source applies the
        /// VAG rules and clears the cache.
        /// </summary>
        public void Reload(string path, int channel)
        {
            var srcs = WaveformSource.Create(path);
            if (channel < srcs.Length)
                 Source = srcs[channel];
            else Source = srcs[0];
        }
        public void Reload(string path)
        {
            Reload(path, m_src.SourceChannel);
        }
        public void Reload()
        {
            Reload(m_src.SourcePath);
        }

        public void ExportProcessed(Platform platform, string path)
        {
            ExportProcessed(GetCodec(platform), path);
        }
        /// <summary>
        /// Only CompressedVAG is saved (as RIFF) and only Unknown is saved as an untyped file;
        /// plain VAG and any other codec throw. The processing here is fresh and bypasses the
        /// export cache.
        /// </summary>
        public void ExportProcessed(Codec codec, string path)
        {
            using (var file=CreateSoundFile(codec))
            {
                if (codec == Codec.CompressedVAG)
                    file.Save(path, FileType.RIFF);
                else if (codec == Codec.Unknown)
                    file.Save(path, FileType.Unknown);
                else
                    throw new Exception("unsupported codec");
            }
        }

        /// <summary>
        /// Source audio is compared by sample rate, codec, loop and CRC rather than byte by byte.
        /// </summary>
        public bool IsEquivalentTo(IAsset otherAsset)
        {
            var other = otherAsset as Waveform;
            return other != null && m_name == other.m_name && m_desiredSampleRate == other.m_desiredSampleRate
                && m_codec == other.m_codec && m_normalization == other.m_normalization
                && m_loopOverride == other.m_loopOverride
                && m_src.SampleRate == other.m_src.SampleRate && m_src.Codec == other.m_src.Codec
                && m_src.Loop == other.m_src.Loop && m_src.Crc == other.m_src.Crc;
        }

        public WaveformSource Source
        {
            get { return m_src; }
            // Runs before m_src is replaced, so the check on m_src.Codec sees the previous source.
            // A VAG source forces the desired rate to its own rate through the internal property,
            // which skips the public setter's VAG check. If the previous source was PCM, the codec
            // switches to the new VAG kind and the processing settings reset to their defaults,
            // since the public setters would refuse to change them later.
            set
            {
                if (value == null)
                    throw new ApplicationException("Data can't be null");
                if (value.Codec == Codec.VAG || value.Codec == Codec.CompressedVAG)
                {
                    DesiredSampleRate_internal = value.SampleRate;
                    if (m_src.Codec == Codec.Unknown)
                    {
                        m_codec = value.Codec;
                        m_resampleToAlign = false;
                        m_normalization = -1;
                        m_smartLoop = false;
                        m_loopOverride = null;
                    }
                }
                SetPropertyAndCache("Source", ref m_src, value);
            }
        }
        public int DesiredSampleRate
        {
            get { return m_desiredSampleRate; }
            set
            {
                if (m_src.Codec == Codec.VAG || m_src.Codec == Codec.CompressedVAG)
                    throw new ApplicationException("Can't change sample rate on VAG files");

                // Clamped to 4000..48000. For example, 96000 is stored as 48000 and 2000 as 4000.
                SetPropertyAndCache("DesiredSampleRate", ref m_desiredSampleRate, Pridaren.Utilities.MathUtil.Clamp(value, 4000, 48000));
            }
        }
        [System.ComponentModel.DefaultValue(true)]
        public bool ResampleToAlign
        {
            get { return m_resampleToAlign; }
            set
            {
                if (m_src.Codec == Codec.VAG || m_src.Codec == Codec.CompressedVAG)
                    throw new ApplicationException("Can't align VAG files");

                SetPropertyAndCache("ResampleToAlign", ref m_resampleToAlign, value);
            }
        }
        [System.ComponentModel.DefaultValue(false)]
        public bool SmartLoop
        {
            get { return m_smartLoop; }
            set
            {
                if (m_src.Codec == Codec.VAG || m_src.Codec == Codec.CompressedVAG)
                    throw new ApplicationException("Can't change VAG data");

                SetPropertyAndCache("SmartLoop", ref m_smartLoop, value);
            }
        }
        public Codec Codec
        {
            get { return m_codec; }
            set
            {
                // Only the switch to Unknown (PCM) output is refused, and only for VAG sources;
                // PCM sources accept any codec.
                if (value == Codec.Unknown)
                {
                    if (m_src.Codec == Codec.VAG || m_src.Codec == Codec.CompressedVAG)
                        throw new ApplicationException("Can't export VAG files as PCM");

                }
                SetPropertyAndCache("Codec", ref m_codec, value);
            }
        }
        [System.ComponentModel.DefaultValue(-1)]
        public int Normalization
        {
            get { return m_normalization; }
            set
            {
                if (m_src.Codec == Codec.VAG || m_src.Codec == Codec.CompressedVAG)
                    throw new ApplicationException("Can't change VAG data");

                // Values above 100 become 100. A negative value disables normalization (see
                // m_normalization).
                SetPropertyAndCache("Normalization", ref m_normalization, Math.Min(value, 100));
            }
        }
        [System.ComponentModel.DefaultValue(null)]
        public Loop? LoopOverride
        {
            get { return m_loopOverride; }
            // The cache is cleared only when an override appears or disappears, or when both old
            // and new are set but differ. The event is raised even when nothing changed.
            set
            {
                if (m_src.Codec == Codec.VAG || m_src.Codec == Codec.CompressedVAG)
                    throw new ApplicationException("Can't change loops on VAG files");

                var oldValue=m_loopOverride;
                m_loopOverride = value;

                if (oldValue.HasValue!=m_loopOverride.HasValue|| (oldValue.HasValue && oldValue.Value!=m_loopOverride.Value))
                    ClearCache();

                OnPropertySet(new PropertySetEventArgs(this, "LoopOverride", oldValue, m_loopOverride));
            }
        }
        /// <summary>
        /// The effective loop: the override if one is set, otherwise the source loop.
        /// </summary>
        public Loop Loop
        {
            get
            {
                if (m_loopOverride.HasValue)
                    return m_loopOverride.Value;
                else
                    return m_src.Loop;
            }
        }
        public bool Looping
        {
            get { return !Loop.IsEmpty; }
        }
        /// <summary>
        /// Reading either size processes that codec's output if it is not cached yet.
        /// </summary>
        public int VagSize
        {
            get { return GetSize(Codec.CompressedVAG); }
        }
        public int PcmSize
        {
            get { return GetSize(Codec.Unknown); }
        }

        [System.ComponentModel.DefaultValue(Codec.Unknown)]
        public static Codec DefaultCodec
        {
            get { return s_defaultCodec; }
            set
            {
                s_defaultCodec = value;
            }
        }

        /// <summary>
        /// PS2 and PS3_VAG always get CompressedVAG whatever the chosen codec; every other platform
        /// uses m_codec.
        /// </summary>
        public Codec GetCodec(Platform platform)
        {
            if (platform == Platform.PS2 || platform == Platform.PS3_VAG)
                return Codec.CompressedVAG;
            else
                return m_codec;
        }
        /// <summary>
        /// These three getters read from the cached export and so may trigger processing on first
        /// use.
        /// </summary>
        public int GetSampleRate(Platform platform)
        {
            return GetCache(GetCodec(platform)).SampleRate;
        }
        public int GetFrames(Platform platform)
        {
            return GetCache(GetCodec(platform)).Frames;
        }
        public Loop GetLoop(Platform platform)
        {
            return GetCache(GetCodec(platform)).Loop;
        }
        protected override void OnPropertySet(PropertySetEventArgs e)
        {
            var handler = PropertySet;
            if (handler != null)
                handler(this, e);
        }

        #region IAsset Members
        public string Name
        {
            get { return m_name; }
            // Uses the plain base SetProperty, so renaming does not discard cached exports.
            set { SetProperty("Name", ref m_name, value); }
        }
        public Bank Bank
        {
            get { return m_bank; }
            // Assigned without an event or cache change.
            internal set
            {
                m_bank = value;
            }
        }
        public Type GrainType
        {
            get { return typeof(WaveformGrain); }
        }
        #endregion

        /// <summary>
        /// Returns the size of the platform-specific processed data.
        /// </summary>
        public int GetSize(Platform platform)
        {
            return GetSize(GetCodec(platform));
        }
        /// <summary>
        /// Returns the platform-specific processed data.
        /// </summary>
        public byte[] Process(Platform platform)
        {
            var codec = GetCodec(platform);
            return GetCache(codec).Data;
        }

        #region IReferenceable Members
        /// <summary>
        /// ReferenceCountChanged is raised after each increment and decrement.
        /// </summary>
        public void AddRef()
        {
            m_refs++;
            if (ReferenceCountChanged!=null)
                ReferenceCountChanged(this, EventArgs.Empty);
        }
        public void RemoveRef()
        {
            m_refs--;
            if (ReferenceCountChanged != null) 
                ReferenceCountChanged(this, EventArgs.Empty);
        }
        public int Refs
        {
            get { return m_refs; }
        }
        #endregion

        #region XML Serialization
        /// <summary>
        /// Children are written in a fixed order that ReadXml reads back sequentially, so any
        /// element added here needs the matching read at the same position and under the same
        /// version gate. Loop bounds of an empty loop are written as -1.
        /// </summary>
        public void WriteXml(XmlWriter writer, Version fileVersion)
        {
            writer.WriteStartElement("waveform");
            writer.WriteElementString("name", m_name);
            writer.WriteElementString("source-data", Convert.ToBase64String(m_src.Data));
            writer.WriteElementString("source-codec", m_src.Codec.ToString());
            writer.WriteElementString("source-sample-rate", m_src.SampleRate.ToString());
            writer.WriteElementString("source-path", m_src.SourcePath);
            writer.WriteElementString("source-channel", m_src.SourceChannel.ToString());
            writer.WriteElementString("source-loop-start", (m_src.Loop.IsEmpty ? -1 : m_src.Loop.Start).ToString());
            writer.WriteElementString("source-loop-end", (m_src.Loop.IsEmpty ? -1 : m_src.Loop.End).ToString());

            // Frame count, output sizes and output loop are written only for versions from 1.1 up
            // to but not including 1.7. ReadXml reads and discards them.
            if (fileVersion >= new Version("1.1")&& fileVersion < new Version("1.7"))
                writer.WriteElementString("source-frames", m_src.Frames.ToString());

           
            if (fileVersion >= new Version("1.1"))
                writer.WriteElementString("dest-codec", m_codec.ToString());
            if (fileVersion >= new Version("1.3") && fileVersion < new Version("1.7"))
            {
                // Computing these sizes processes both the CompressedVAG and the PCM output if
                // they are not already cached.
                writer.WriteElementString("dest-size-vag", GetSize(Codec.CompressedVAG).ToString());
                writer.WriteElementString("dest-size-pcm", GetSize(Codec.Unknown).ToString());
            }
           
            writer.WriteElementString("dest-sample-rate", m_desiredSampleRate.ToString());

            if (fileVersion >= new Version("1.1") && fileVersion < new Version("1.7"))
            {
                // Taken from the PS2 output, which is always CompressedVAG (see GetCodec).
                var loop = GetLoop(Platform.PS2);
                writer.WriteElementString("dest-loop-start", (loop.IsEmpty ? -1 : loop.Start).ToString());
                writer.WriteElementString("dest-loop-end", (loop.IsEmpty ? -1 : loop.End).ToString());
            }
            if (fileVersion >= new Version("1.6"))
                writer.WriteElementString("normalization", m_normalization.ToString());
            if (fileVersion >= new Version("1.7"))
                writer.WriteElementString("resample-to-align", m_resampleToAlign.ToString());
            if (fileVersion >= new Version("1.9"))
                writer.WriteElementString("smart-loop", m_smartLoop.ToString());
            if (fileVersion >= new Version("1.12"))
            {
                // The flag is written separately from the bounds, because the bounds are -1
                // placeholders when no override is set.
                writer.WriteElementString("loop-override", m_loopOverride.HasValue.ToString());
                writer.WriteElementString("loop-override-start", (m_loopOverride.HasValue ? m_loopOverride.Value.Start : -1).ToString());
                writer.WriteElementString("loop-override-end", (m_loopOverride.HasValue ? m_loopOverride.Value.End : -1).ToString());
            }

            writer.WriteFullEndElement();
        }
        /// <summary>
        /// Returns null without reading when the reader is not on a "waveform" element. Settings
        /// missing from older versions fall back to defaults: CompressedVAG output before 1.1, no
        /// normalization before 1.6, alignment on before 1.7, smart loop off before 1.9, no
        /// override before 1.12.
        /// </summary>
        public static Waveform ReadXml(XmlReader reader, Version fileVersion)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.Name != "waveform")
                return null;

            reader.Read();
            string name = XmlUtil.ReadElement(reader, "name");
            byte[] data = Convert.FromBase64String(XmlUtil.ReadElement(reader, "source-data"));
            Codec srcCodec = (Codec)Enum.Parse(typeof(Codec), XmlUtil.ReadElement(reader, "source-codec"));
            int srcSampleRate = int.Parse(XmlUtil.ReadElement(reader, "source-sample-rate"));
            string srcPath = XmlUtil.ReadElement(reader, "source-path");
            int channel = int.Parse(XmlUtil.ReadElement(reader, "source-channel"));
            int loopStart = int.Parse(XmlUtil.ReadElement(reader, "source-loop-start"));
            int loopEnd = int.Parse(XmlUtil.ReadElement(reader, "source-loop-end"));

            // Read only to advance past the element; the value is recomputed from the source.
            if (fileVersion >= new Version("1.1") && fileVersion < new Version("1.7"))
                XmlUtil.ReadElement(reader, "source-frames");

            var destCodec = Codec.CompressedVAG;
            if (fileVersion >= new Version("1.1"))
                destCodec = (Codec)Enum.Parse(typeof(Codec), XmlUtil.ReadElement(reader, "dest-codec"));
            if (fileVersion >= new Version("1.3") && fileVersion < new Version("1.7"))
            {
                XmlUtil.ReadElement(reader, "dest-size-vag");
                XmlUtil.ReadElement(reader, "dest-size-pcm");
            }
            int destSampleRate = int.Parse(XmlUtil.ReadElement(reader, "dest-sample-rate"));
            if (fileVersion >= new Version("1.1") && fileVersion < new Version("1.7"))
            {
                XmlUtil.ReadElement(reader, "dest-loop-start");
                XmlUtil.ReadElement(reader, "dest-loop-end");
            }
            int normalization = -1;
            if (fileVersion >= new Version("1.6"))
                normalization = int.Parse(XmlUtil.ReadElement(reader, "normalization"));
            bool resampleToAlign=true;
            if (fileVersion >= new Version("1.7"))
                resampleToAlign = bool.Parse(XmlUtil.ReadElement(reader, "resample-to-align"));
            bool smartLoop = false;
            if (fileVersion >= new Version("1.9"))
                smartLoop = bool.Parse(XmlUtil.ReadElement(reader, "smart-loop"));

            Loop? loopOverride = null;
            if (fileVersion >= new Version("1.12"))
            {
                bool hasLoopOverride =bool.Parse(XmlUtil.ReadElement(reader, "loop-override"));
                int loopOverrideStart =int.Parse(XmlUtil.ReadElement(reader, "loop-override-start"));
                int loopOverrideEnd =int.Parse(XmlUtil.ReadElement(reader, "loop-override-end"));
                if (hasLoopOverride)
                    loopOverride = new Loop(loopOverrideStart, loopOverrideEnd);
            }

            XmlUtil.ReadEndElement(reader, "waveform");

            // Fields are set directly instead of through the setters, so no events fire and the
            // VAG checks do not apply. For VAG sources only the name and normalization are
            // restored; codec, rate and alignment stay as the constructor derived them from the
            // source.
            var source = new WaveformSource(data, srcCodec, srcSampleRate, srcPath, channel, new Loop(loopStart, loopEnd));
            var newSrc = new Waveform(source);
            newSrc.m_name = name;
            newSrc.m_normalization = normalization;
            if (srcCodec != Codec.VAG && srcCodec != Codec.CompressedVAG)
            {
                newSrc.m_normalization = normalization;
                newSrc.m_codec = destCodec;
                newSrc.m_desiredSampleRate = destSampleRate;
                newSrc.m_resampleToAlign = resampleToAlign;
                newSrc.m_smartLoop = smartLoop;
                newSrc.m_loopOverride = loopOverride;
            }

            return newSrc;
        }
        #endregion

        #region Private content
        int GetSize(Codec codec)
        {
            return GetCache(codec).Size;
        }
        /// <summary>
        /// The new value is stored before the comparison. The cache is dropped only on a real
        /// change, but PropertySet is raised on every call, even when the value is unchanged.
        /// </summary>
        void SetPropertyAndCache<T>(string name,ref T field, T newValue)
        {
            var old = field;
            field = newValue;
            if (!old.Equals(newValue))
                ClearCache();

            OnPropertySet(new PropertySetEventArgs(this, name, old, newValue));
        }
        /// <summary>
        /// Same 4000..48000 clamp as DesiredSampleRate, but with no VAG check, so the Source setter
        /// can align the rate with a VAG source.
        /// </summary>
        int DesiredSampleRate_internal
        {
            get { return m_desiredSampleRate; }
            set { SetPropertyAndCache("DesiredSampleRate_internal", ref m_desiredSampleRate, Pridaren.Utilities.MathUtil.Clamp(value, 4000, 48000)); }
        }
        /// <summary>
        /// Builds a new SoundFile from the source bytes on every call, and the caller owns and
        /// disposes it. Loop, resampling, alignment and trimming apply only to PCM (Unknown)
        /// sources; VAG sources reach the normalization and compression steps untouched.
        /// </summary>
        SoundFile CreateSoundFile(Codec codec)
        {
            var soundFile = new SoundFile(m_src.Data, m_src.SampleRate, m_src.Codec);
            if (m_src.Codec == Codec.Unknown)
            {
                if (Looping)
                {
                    // Keeps the loop inside the data. For example, with 1000 frames a loop of
                    // 1200..900 becomes start 999 and end 999, because the end is clamped to at
                    // least the start.
                    var start = Pridaren.Utilities.MathUtil.Clamp(Loop.Start, 0, soundFile.Frames - 1);
                    var end = Pridaren.Utilities.MathUtil.Clamp(Loop.End, start, soundFile.Frames);
                    soundFile.SetLoop(start, end);
                }
                else
                    soundFile.ClearLoop();

                // The alignment step is 28 for either VAG target and 16 for PCM output.
                int alignment = (codec == Codec.CompressedVAG || codec == Codec.VAG) ? 28 : 16;
                // With alignment on, the target rate is adjusted during resampling so the loop
                // fits the step. With alignment off, resampling is exact and the loop points are
                // moved afterwards instead.
                if (m_resampleToAlign && Looping)
                    soundFile.Resample(DesiredSampleRate, alignment);
                else
                    soundFile.Resample(DesiredSampleRate, 0);
                //if we're not rounding up our samplerate to align our loops, we need to try to align our loops afterwards
                if (m_resampleToAlign == false && Looping)
                    soundFile.AlignLoops(alignment);

                //Trim the loop 
                soundFile.TrimLoop();
            }
            // Explicit normalization applies to any source and target. Without it, only PCM
            // sources headed for a VAG target get Unclip.
            if (m_normalization >= 0)
                soundFile.Normalize(m_normalization);
            else if(codec == Codec.CompressedVAG || codec == Codec.VAG)
            {
                if (m_src.Codec != Codec.VAG && m_src.Codec != Codec.CompressedVAG)
                    soundFile.Unclip();
            }

            // Both VAG targets are compressed and differ only in the second flag; PCM output stays
            // uncompressed.
            if (codec == Codec.CompressedVAG)
                soundFile.Compress(m_smartLoop, false);
            else if (codec == Codec.VAG)
                soundFile.Compress(m_smartLoop, true);
                       
            return soundFile;
        }
        
        void ClearCache()
        {
            m_cache[(int)Codec.Unknown] = null;
            m_cache[(int)Codec.VAG] = null;
            m_cache[(int)Codec.CompressedVAG] = null;
        }
        /// <summary>
        /// Lazily fills the slot for the requested codec. Later calls return the same entry until
        /// ClearCache runs.
        /// </summary>
        ExportCache GetCache(Codec destCodec)
        {
            int index = (int)destCodec;
            if (m_cache[index] == null)
                Cache(destCodec);
            return m_cache[index];
        }
        /// <summary>
        /// Wraps the raw processed bytes in the layout the bank stores and records size, rate, loop
        /// and frames from the same SoundFile. Integers are written with BitConverter, so they use
        /// the machine's byte order.
        /// </summary>
        void Cache(Codec destCodec)
        {
            using (var soundFile = CreateSoundFile(destCodec))
            {
                byte[] data = soundFile.GetData(0);

                //header
                if (destCodec == Codec.CompressedVAG || destCodec == Codec.VAG)
                {
                    // The VAG layout places the data after 16 zero bytes and ends with a 16-byte
                    // trailer. For example, 100 data bytes give a 132-byte block, with data at
                    // 16..115 and the trailer at 116..131.
                    int newSize=data.Length + 32;
                    var newData=new byte[newSize];
                    Array.Copy(data, 0, newData, 16, data.Length);
                    data = newData;

                    if (soundFile.Looping)
                    {
                        // A looping trailer starts with four 0xFF bytes, followed by loop start
                        // and loop end, each offset by 28. A non-looping trailer is filled by
                        // VagUtil.SetLeadOut instead.
                        int offset = newSize -16;
                        data[offset++] = 0xFF;
                        data[offset++] = 0xFF;
                        data[offset++] = 0xFF;
                        data[offset++] = 0xFF;

                        int loopStart = soundFile.LoopStart + 28;
                        int loopEnd = soundFile.LoopEnd + 28;
                        byte[] start32 = BitConverter.GetBytes(loopStart);
                        Array.Copy(start32, 0, data, offset, 4);
                        offset+=4;
                        byte[] end32 = BitConverter.GetBytes(loopEnd);
                        Array.Copy(end32, 0, data, offset, 4);
                    }
                    else
                        VagUtil.SetLeadOut(data, newSize - 16);
                }
                else
                {
                    // The PCM length is rounded up to a multiple of 32 before a 16-byte header is
                    // added. For example, 100 bytes round to 128, giving 144 in total, with data
                    // at 16..115 and zeros after it.
                    int newSize = data.Length;
                    if (newSize % 32 != 0)
                        newSize += 32 - (newSize % 32);
                    newSize += 4 * 4;

                    var newData = new byte[newSize];

                    Array.Copy(data, 0, newData, 16, data.Length);
                    data = newData;

                    if (soundFile.Looping)
                    {
                        //Write the loop posoition
                        byte[] loopStart = BitConverter.GetBytes(soundFile.LoopStart);
                        // The loop start and end fill the first eight header bytes. A non-looping
                        // block keeps the whole header zero.
                        Array.Copy(loopStart, 0, data, 0, 4);
                        byte[] loopEnd = BitConverter.GetBytes(soundFile.LoopEnd);
                        Array.Copy(loopEnd, 0, data, 4, 4);
                    }
                }

                // Size is the full block length, including the header and padding, not just the
                // sample data.
                m_cache[(int)destCodec] = new ExportCache(data, data.Length, soundFile.SampleRate, new Loop(soundFile.LoopStart, soundFile.LoopEnd), soundFile.Frames);
            }
        }

        #endregion

    }

    /// <summary>
    /// Holds data on how to run another instance of a version of our plugin system...
    /// </summary>
    public class PluginGrain : Grain
    {
        /// <summary>
        /// Plugin id, command index and a 24-byte argument block, all copied into the runtime
        /// PluginParams when the payload is written.
        /// </summary>
        int m_commandIndex = 0;
        BankId m_pluginID = new BankId(0);
        byte[] m_arg = new byte[24];

        public PluginGrain()
            : base()
        {
        }

        public BankId PluginID
        {
            get { return m_pluginID; }
            set { SetProperty("PluginID", ref m_pluginID, value); }
        }
        [System.ComponentModel.DefaultValue(0)]
        public int CommandIndex
        {
            get { return m_commandIndex; }
            set { SetProperty("CommandIndex", ref m_commandIndex, value); }
        }
        public byte[] Arg
        {
            get { return m_arg; }
            // The array reference is stored as given; its length is not checked here.
            set { SetProperty("Arg", ref m_arg, value); }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)GrainType.Plugin;
        }
        public override int GetPayloadSize(Platform platform)
        {
            // Must match what WritePayload marshals, which is exactly one PluginParams struct.
            return Marshal.SizeOf(typeof(Runtime.PluginParams));
        }
        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            //Build a new grain header for the struct
            Runtime.PluginParams param = new Runtime.PluginParams();

            param.id = PluginID.ToUInt();
            param.index = (uint)CommandIndex;

            param.Data = Arg;
            // Written big-endian for PS3 and in the default order for other platforms.
            MarshalUtil.Write(payloadStream, param, (platform == Platform.PS3));
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
	        writer.WriteElementString("plugin-id", this.PluginID.ToUInt().ToString());
	        writer.WriteElementString("command-index", this.CommandIndex.ToString());
	        // The argument type is always written as the same constant, and ReadXmlSub reads and
	        // discards it.
	        writer.WriteElementString("arg-type",PluginArgType.Args_6Ints.ToString());
	        writer.WriteElementString("arg", System.Convert.ToBase64String(this.Arg));
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            m_pluginID = new BankId( uint.Parse(XmlUtil.ReadElement(reader, "plugin-id")));
            m_commandIndex = int.Parse(XmlUtil.ReadElement(reader, "command-index"));
            XmlUtil.ReadElement(reader, "arg-type");
            m_arg = Convert.FromBase64String(XmlUtil.ReadElement(reader, "arg"));
        }
    }

    /// <summary>
    /// Decides at random which grains to play out of a number of sets.
    /// </summary>
    public class RandomPlayGrain : Grain
    {
        public RandomPlayGrain()
            : base()
        {
        }
        
        int m_numSets = 2;
        [System.ComponentModel.DefaultValue(2)]
        public int NumSets
        {
            get { return m_numSets; }
            // Both counts are clamped to 0..127 so they survive the sbyte casts in SetSFXGrain2
            // and WritePayload.
            set { SetProperty("NumSets", ref m_numSets, Pridaren.Utilities.MathUtil.Clamp(value, 0, 127)); }
        }
        int m_numGrains = 1;
        [System.ComponentModel.DefaultValue(1)]
        public int NumGrains
        {
            get { return m_numGrains; }
            set { SetProperty("NumGrains", ref m_numGrains, Pridaren.Utilities.MathUtil.Clamp(value, 0, 127)); }
        }

        RandomMode m_mode = RandomMode.Random;

        public enum RandomMode
        {
            Random = 0,
            HistoryNoRepeat,
        };
        public RandomMode Mode
        {
            get { return m_mode; }
            set { SetProperty("Mode", ref m_mode, value); }
        }

        int m_historyLength = 16;
        public int HistoryLength
        {
            get { return m_historyLength; }
            // Clamped to 1..16; WritePayload may still shorten it further.
            set { SetProperty("HistoryLength", ref m_historyLength, Pridaren.Utilities.MathUtil.Clamp(value, 1, 16)); }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            // History mode needs the extended runtime type, but PS2 always gets the plain type.
            // GetPayloadSize follows the same rule, returning 0 for the plain type.
            if (Mode==RandomMode.Random||platform==Platform.PS2)
                return (byte)GrainType.RandomPlay;
            return (byte)GrainType.RandomPlayEx;
        }
        public override int GetPayloadSize(Platform platform)
        {
            if (Mode == RandomMode.Random || platform == Platform.PS2)
                return 0;
            return Marshal.SizeOf(typeof(Runtime.RandomPlayExParams));
        }
        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            // The plain variant carries its settings only in the two micro-op arguments.
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)NumSets;
            sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)NumGrains;
        }
        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            // For example, HistoryLength 16 with NumSets 5 gives a history length of 4, and with
            // NumSets 1 it gives 0.
            int len = Math.Min(HistoryLength, NumSets - 1); //Can store (range-1) worth of variants (len parameter).

            Runtime.RandomPlayExParams param = new Runtime.RandomPlayExParams();
            param.Init();

            param.range = (sbyte)NumSets;
            param.grains_per_play = (sbyte)NumGrains;
            // The stored mode is the enum's integer value: 0 for Random and 1 for HistoryNoRepeat.
            param.mode = (sbyte)Mode;
            param.history_length = (sbyte)len;
            param.history_index = 0;

            MarshalUtil.Write(payloadStream, param, platform == Platform.PS3);
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("num-sets", NumSets.ToString());
            writer.WriteElementString("num-grains", NumGrains.ToString());
            if (fileVersion >= new Version("1.17"))
            {
                writer.WriteElementString("random-mode", ((int)Mode).ToString());
                writer.WriteElementString("history-length", HistoryLength.ToString());
            }
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Values are assigned without the setters' clamps. Before 1.17, mode and history
            // length keep their current values, which are the field defaults on a new instance.
            m_numSets = int.Parse(XmlUtil.ReadElement(reader, "num-sets"));
            m_numGrains = int.Parse(XmlUtil.ReadElement(reader, "num-grains"));

            if (fileVersion >= new Version("1.17"))
            {
                m_mode = (RandomMode)int.Parse(XmlUtil.ReadElement(reader, "random-mode"));
                m_historyLength = int.Parse(XmlUtil.ReadElement(reader, "history-length"));
            }
        }
    }

    public class NoiseGrain : AudibleGrain
    {
        public NoiseGrain()
            : base()
        {
        }
        
        int m_clock = 50;
        [System.ComponentModel.DefaultValue(50)]
        public int Clock
        {
            get { return m_clock; }
            // Clamped to 0..63 because the value is written into the single CenterNote byte.
            set { SetProperty("Clock", ref m_clock, Pridaren.Utilities.MathUtil.Clamp(value, 0, 63)); }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)GrainType.Noise;
        }

        public override int GetPayloadSize(Platform platform)
        {
            // The Tone struct plus whatever advanced packet the base class reports for the
            // platform.
            return Marshal.SizeOf(typeof(Runtime.Tone)) +
                GetAdvancedPacketSize(platform);
        }
        protected override void WriteParams(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            //Build a new grain header for the struct
            Runtime.Tone param = new Runtime.Tone();

            //set up the base part of the header
            SetToneBase(ref param.Base, platform);

            //noise bit
            param.Base.Flags |= 8;
            // For noise the clock value is stored in the CenterNote field, after the base setup
            // has filled the rest of the Tone.
            param.Base.CenterNote = (byte)(Clock);

            //Write
            bool bIsBigEndian = (platform == Platform.PS3);
            MarshalUtil.Write(payloadStream, param, bIsBigEndian);
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Base elements come first and clock last, mirroring ReadXmlSub.
            base.WriteXmlSub(writer, fileVersion, waveforms, streams);

            writer.WriteElementString("clock", Clock.ToString());
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            base.ReadXmlSub(reader, fileVersion, waveforms, streams);

            m_clock = int.Parse(XmlUtil.ReadElement(reader, "clock"));
        }
    }
}
