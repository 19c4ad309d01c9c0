/*
 * Binds a waveform to a tone grain and turns its tuning, pitch-bend range and waveform location
 * into a binary Tone record, plus an XML form for the project file. The waveform is held in the
 * inherited Asset slot. WriteParams starts from the shared tone base and recomputes center note
 * and fine tuning from the sample rate and NoteTune. It then sets flag bits from the waveform and
 * points the record at the waveform's place in the bank. Files from 1.2 on delegate shared XML
 * fields to the base class; older ones spell every field out inline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using System.Globalization;
using Pridaren.Utilities;
using SoundFiles;

namespace Banks
{
    public class WaveformGrain : AssetGrain
    {
        /// <summary>
        /// NoteTune is not clamped. Its whole and fractional parts feed the tuning calculation in
        /// WriteParams.
        /// </summary>
        private float m_noteTune;
        private int m_pitchBendLow;
        private int m_pitchBendHigh;

        public WaveformGrain()
        {
        }
        public WaveformGrain(Waveform waveform) : this()
        {
            this.Waveform = waveform;
        }
        public Waveform Waveform
        {
            get
            {
                // A direct cast: null passes through as null, while an Asset of another type
                // throws InvalidCastException.
                return (Waveform)this.Asset;
            }
            set
            {
                this.Asset = value;
            }
        }
        [DefaultValue(0f)]
        public float NoteTune
        {
            get
            {
                return m_noteTune;
            }
            set
            {
                SetProperty<float>("NoteTune", ref m_noteTune, value);
            }
        }
        [DefaultValue(0)]
        public int PitchBendLow
        {
            get
            {
                return m_pitchBendLow;
            }
            set
            {
                // Pitch-bend bounds are kept in 0..127, which fits the byte fields they are
                // written to.
                SetProperty<int>("PitchBendLow", ref m_pitchBendLow, MathUtil.Clamp(value, 0, 127));
            }
        }
        [DefaultValue(0)]
        public int PitchBendHigh
        {
            get
            {
                return m_pitchBendHigh;
            }
            set
            {
                SetProperty<int>("PitchBendHigh", ref m_pitchBendHigh, MathUtil.Clamp(value, 0, 127));
            }
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_TONE; // CSound1::TONE
        }
        public override int GetPayloadSize(Platform platform)
        {
            return Marshal.SizeOf(typeof(Runtime.Tone)) + GetAdvancedPacketSize(platform);
        }
        protected override void WriteParams(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            Runtime.Tone tone = new Banks.Runtime.Tone();

            // ToneBase.
            SetToneBase(ref tone.Base, platform);

            Waveform waveform = Waveform;

            // These initial values are replaced by the out arguments of the conversion call below.
            int centerNote = tone.Base.CenterNote, centerFine = tone.Base.CenterFine;
            // The cast truncates toward zero and the remainder becomes cents. NoteTune 2.35 gives
            // 2 semitones and 35 cents; -1.5 gives -1 and -50.
            int fineSemitones = (int)NoteTune;
            int fineCents = (int)Math.Round((NoteTune - fineSemitones) * 100.0f);
            int sampleRate = waveform.GetSampleRate(platform);

            // The whole-semitone part is subtracted from 60 before conversion, so a NoteTune of 2
            // passes 58 along with the waveform's sample rate.
            BinaryExporter.SampleRateMapAndFineToCenterAndFine(sampleRate, 60 - fineSemitones, fineCents, out centerNote, out centerFine);

            tone.Base.CenterNote = (byte)centerNote;
            tone.Base.CenterFine = (byte)centerFine;

            tone.Base.PBLow = (byte)PitchBendLow;
            tone.Base.PBHigh = (byte)PitchBendHigh;

            // Looping and codec each add their own bit on top of any flags SetToneBase left.
            if (waveform.Looping)
            {
                tone.Base.Flags |= 0x40;
            }

            Codec codec = waveform.GetCodec(platform);

            if (codec == Codec.BGMV_MULTI)
            {
                tone.Base.Flags |= 0x80;
            }

            // waveLength.
            tone.reserved1 = (uint)waveform.GetSize(platform);

            // waveform.
            int waveformIndex = Bank.Waveforms.IndexOf(waveform);

            // The waveform's position in the bank's list selects its offset, which is added to the
            // caller's base address.
            tone.WaveformInSR = (uint)(waveformBaseAddr + Bank.GetWaveformOffset(waveformIndex, platform));

            // Write data out.
            MarshalUtil.Write(payloadStream, tone, platform == Platform.PS3);
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // From 1.2 on, the base class writes the shared grain fields first, and only
            // waveform-specific elements follow. Older files carry all fields inline, in a fixed
            // order.
            if (fileVersion >= new Version(1, 2))
            {
                base.WriteXmlSub(writer, fileVersion, waveforms, streams);
                // Waveforms are stored as an index into the given list. A null list, or a waveform
                // missing from it, writes -1, which ReadXmlSub turns back into no waveform.
                writer.WriteElementString("waveform-index", (waveforms != null ? waveforms.IndexOf(this.Waveform) : -1).ToString());
                writer.WriteElementString("note-tune", this.NoteTune.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("pitch-bend-low", this.PitchBendLow.ToString());
                writer.WriteElementString("pitch-bend-high", this.PitchBendHigh.ToString());
            }
            else
            {
                writer.WriteElementString("waveform-index", (waveforms != null ? waveforms.IndexOf(this.Waveform) : -1).ToString());
                // Volume and pan modes are written as numbers, while EffectsRouting and
                // PriorityScaling are written by name. The reader parses each the same way.
                writer.WriteElementString("volume-mode", ((int)this.VolumeMode).ToString());
                writer.WriteElementString("volume", this.Volume.ToString());
                writer.WriteElementString("pan-mode", ((int)this.PanMode).ToString());
                writer.WriteElementString("pan", this.Pan.ToString());
                writer.WriteElementString("priority", this.Priority.ToString());
                writer.WriteElementString("keep-voice", this.KeepVoice.ToString());
                writer.WriteElementString("note-tune", this.NoteTune.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("pitch-bend-low", this.PitchBendLow.ToString());
                writer.WriteElementString("pitch-bend-high", this.PitchBendHigh.ToString());
                writer.WriteElementString("effects-routing", this.EffectsRouting.ToString());
                writer.WriteElementString("priority-scaling", this.PriorityScaling.ToString());
                writer.WriteElementString("adsr", this.ADSR.ToString());
            }
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            if (fileVersion >= new Version(1, 2))
            {
                // Base elements come first, mirroring WriteXmlSub, so the reads must follow the
                // same order.
                base.ReadXmlSub(reader, fileVersion, waveforms, streams);

                int waveformIndex = Int32.Parse(XmlUtil.ReadElement(reader, "waveform-index"));
                if (waveformIndex >= 0)
                {
                    // The index is looked up in the supplied list as is, so it must be the same
                    // list that was passed when writing.
                    this.Waveform = waveforms[waveformIndex];
                }
                else
                {
                    this.Waveform = null;
                }
                m_noteTune = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "note-tune"));
                m_pitchBendLow = Int32.Parse(XmlUtil.ReadElement(reader, "pitch-bend-low"));
                m_pitchBendHigh = Int32.Parse(XmlUtil.ReadElement(reader, "pitch-bend-high"));
            }
            else
            {
                int waveformIndex = Int32.Parse(XmlUtil.ReadElement(reader, "waveform-index"));
                if (waveformIndex >= 0)
                {
                    this.Waveform = waveforms[waveformIndex];
                }
                else
                {
                    this.Waveform = null;
                }
                // Older files set the inherited settings through their property setters. The three
                // tuning fields below are assigned directly, without clamping.
                this.VolumeMode = (VolumePanMode)Int32.Parse(XmlUtil.ReadElement(reader, "volume-mode"));
                this.Volume = Int32.Parse(XmlUtil.ReadElement(reader, "volume"));
                this.PanMode = (VolumePanMode)Int32.Parse(XmlUtil.ReadElement(reader, "pan-mode"));
                this.Pan = Int32.Parse(XmlUtil.ReadElement(reader, "pan"));
                this.Priority = Int32.Parse(XmlUtil.ReadElement(reader, "priority"));
                this.KeepVoice = Boolean.Parse(XmlUtil.ReadElement(reader, "keep-voice"));
                m_noteTune = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "note-tune"));
                m_pitchBendLow = Int32.Parse(XmlUtil.ReadElement(reader, "pitch-bend-low"));
                m_pitchBendHigh = Int32.Parse(XmlUtil.ReadElement(reader, "pitch-bend-high"));
                this.EffectsRouting = (EffectsRouting)Enum.Parse(typeof(EffectsRouting), XmlUtil.ReadElement(reader, "effects-routing"));
                this.PriorityScaling = (PriorityScaling)Enum.Parse(typeof(PriorityScaling), XmlUtil.ReadElement(reader, "priority-scaling"));
                // ADSR is rebuilt from the text that ADSR.ToString produced on write.
                this.ADSR = ADSR.Parse(XmlUtil.ReadElement(reader, "adsr"));
            }
        }
    }
}
