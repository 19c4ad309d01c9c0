/*
 * Holds the settings of a low-frequency oscillator grain and serializes them two ways: as a binary
 * LFOParams payload for the runtime and as XML elements for the project file. Setters clamp
 * numeric values to their editor ranges. WritePayload rescales the percentages and the rate into
 * the integer units the payload expects, and turns the two boolean options into flag bits. The XML
 * writer and reader translate two target names for files older than 1.5, so enum names round-trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using System.Globalization;
using Pridaren.Utilities;

namespace Banks
{
    public class LfoGrain : Grain
    {
        /// <summary>
        /// The Lfo setter keeps this in 0..3, and it is written to the payload as a byte. TargetLfo
        /// uses the same range and is written the same way.
        /// </summary>
        int m_Lfo;
        int m_targetLfo;
        bool m_invert = false;
        float m_offset;
        bool m_randomOffset = false;
        LfoTarget m_target = LfoTarget.Volume;
        LfoShape m_shape = LfoShape.Sine;
        /// <summary>
        /// Percentage values: duty cycle, depth and offset are clamped to 0..100. Rate defaults to
        /// 1 and is clamped to 0..50.
        /// </summary>
        float m_dutyCycle = 50;
        float m_rate = 1;
        float m_depth = 100;

        public LfoGrain()
        {
        }
        [DefaultValue(0)]
        public int Lfo
        {
            get
            {
                return m_Lfo;
            }
            set
            {
                SetProperty<int>("Lfo", ref m_Lfo, MathUtil.Clamp(value, 0, 3));
            }
        }
        [DefaultValue(LfoTarget.Volume)]
        public LfoTarget Target
        {
            get
            {
                return m_target;
            }
            set
            {
                // Any enum value is accepted, because neither Target nor Shape is clamped.
                SetProperty<LfoTarget>("Target", ref m_target, value);
            }
        }
        [DefaultValue(0)]
        public int TargetLfo
        {
            get
            {
                return m_targetLfo;
            }
            set
            {
                SetProperty<int>("TargetLfo", ref m_targetLfo, MathUtil.Clamp(value, 0, 3));
            }
        }
        [DefaultValue(LfoShape.Sine)]
        public LfoShape Shape
        {
            get
            {
                return m_shape;
            }
            set
            {
                SetProperty<LfoShape>("Shape", ref m_shape, value);
            }
        }
        [DefaultValue(50f)]
        public float DutyCycle
        {
            get
            {
                return m_dutyCycle;
            }
            set
            {
                SetProperty<float>("DutyCycle", ref m_dutyCycle, MathUtil.Clamp(value, 0, 100));
            }
        }
        [DefaultValue(false)]
        public bool Invert
        {
            get
            {
                return m_invert;
            }
            set
            {
                SetProperty<bool>("Invert", ref m_invert, value);
            }
        }
        [DefaultValue(1f)]
        public float Rate
        {
            get
            {
                return m_rate;
            }
            set
            {
                // The cap of 50 keeps step_size within UInt32: a rate of 50 gives about 27962026.
                SetProperty<float>("Rate", ref m_rate, MathUtil.Clamp(value, 0, 50));
            }
        }
        [DefaultValue(0f)]
        public float Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                SetProperty<float>("Offset", ref m_offset, MathUtil.Clamp(value, 0, 100));
            }
        }
        [DefaultValue(false)]
        public bool RandomOffset
        {
            get
            {
                return m_randomOffset;
            }
            set
            {
                SetProperty<bool>("RandomOffset", ref m_randomOffset, value);
            }
        }
        [DefaultValue(100f)]
        public float Depth
        {
            get
            {
                return m_depth;
            }
            set
            {
                SetProperty<float>("Depth", ref m_depth, MathUtil.Clamp(value, 0, 100));
            }
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_LFO_SETTINGS; // CSound1::LFO
        }
        public override int GetPayloadSize(Platform platform)
        {
            return Marshal.SizeOf(typeof(Runtime.LFOParams));
        }
        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            Runtime.LFOParams lfoParams = new Banks.Runtime.LFOParams();

            lfoParams.which_lfo = (byte)Lfo;
            lfoParams.target = (byte)Target;
            lfoParams.target_extra = (byte)TargetLfo;
            lfoParams.shape = (byte)Shape;
            // Duty cycle is rescaled from percent onto 0..2048, so the default 50 becomes 1024.
            // Depth uses 0..1024 instead, so 100 becomes 1024.
            lfoParams.duty_cycle = (ushort)(DutyCycle * 2048 / 100);
            lfoParams.depth = (ushort)(Depth * 1024 / 100);

            // Each boolean adds its own flag bit, and both can be present at once.
            if (Invert)
            {
                lfoParams.flags |= Runtime.LFO_SETUP_FLAG_INVERT;
            }
            if (RandomOffset)
            {
                lfoParams.flags |= Runtime.LFO_SETUP_FLAG_RAND_START_OFFSET;
            }

            // Rate is converted with float math and then truncated. A rate of 1 gives 2048 / 240 *
            // 65536 ≈ 559240.5, stored as 559240.
            lfoParams.step_size = (UInt32)(Rate * 2048f / 240 * 65536 /* 1 << 16 */);
            // Offset maps 0..100 onto 0..2048 like duty cycle, so 25 becomes 512.
            lfoParams.start_offset = (ushort)(2048 * Offset / 100);

            // The last argument is true for just one platform value.
            MarshalUtil.Write(payloadStream, lfoParams, platform == Platform.PS3);
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("lfo", this.Lfo.ToString());

            // Files older than 1.5 spell two targets with uppercase LFO. The current names are
            // rewritten to that spelling here, and ReadXmlSub undoes it.
            string target = this.Target.ToString();
            if (fileVersion < new Version(1, 5))
            {
                if (target == "LfoRate")
                {
                    target = "LFORate";
                }
                else if (target == "LfoDepth")
                {
                    target = "LFODepth";
                }
            }
            writer.WriteElementString("target", target);

            writer.WriteElementString("target-lfo", this.TargetLfo.ToString());
            writer.WriteElementString("shape", this.Shape.ToString());
            writer.WriteElementString("duty-cycle", this.DutyCycle.ToString(CultureInfo.InvariantCulture));
            // Booleans are written with bool.ToString, giving True or False, which Boolean.Parse
            // in ReadXmlSub reads back.
            writer.WriteElementString("invert", this.Invert.ToString());
            writer.WriteElementString("rate", this.Rate.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("offset", this.Offset.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("random-offset", this.RandomOffset.ToString());
            writer.WriteElementString("depth", this.Depth.ToString(CultureInfo.InvariantCulture));
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Fields are set directly, in the order the writer produced them, so values from the
            // file skip the setters' clamps.
            m_Lfo = Int32.Parse(XmlUtil.ReadElement(reader, "lfo"));

            string target = XmlUtil.ReadElement(reader, "target");
            // Enum.Parse below is case-sensitive, so older uppercase spellings must be mapped to
            // the current names before parsing. An unknown name throws.
            if (fileVersion < new Version(1, 5))
            {
                if (target == "LFORate")
                {
                    target = "LfoRate";
                }
                else if (target == "LFODepth")
                {
                    target = "LfoDepth";
                }
            }

            m_target = (LfoTarget)Enum.Parse(typeof(LfoTarget), target);
            m_targetLfo = Int32.Parse(XmlUtil.ReadElement(reader, "target-lfo"));
            m_shape = (LfoShape)Enum.Parse(typeof(LfoShape), XmlUtil.ReadElement(reader, "shape"));
            m_dutyCycle = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "duty-cycle"));
            m_invert = Boolean.Parse(XmlUtil.ReadElement(reader, "invert"));
            m_rate = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "rate"));
            m_offset = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "offset"));
            m_randomOffset = Boolean.Parse(XmlUtil.ReadElement(reader, "random-offset"));
            m_depth = XmlUtil.ParseFloat(XmlUtil.ReadElement(reader, "depth"));
        }
    }
}
