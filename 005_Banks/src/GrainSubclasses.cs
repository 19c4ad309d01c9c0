/*
 * Defines several grain types that each turn editable settings into a runtime grain record. Each
 * one reports a runtime type code and packs its clamped values into the opcode arguments of an
 * SFXGrain2 in SetSFXGrain2. Each also saves and loads those values as XML child elements through
 * WriteXmlSub and ReadXmlSub, and some elements depend on the file version. The marker grain can
 * also emit a marshalled parameter payload, and the same mode and platform test in GetRuntimeType
 * and GetPayloadSize decides whether that payload exists. Alongside these sit a filter settings
 * struct, a grain list type and a helper that copies a string into a fixed, zero-padded byte
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;

using System.Xml;

using Pridaren.Utilities;
using Pridaren.Collections;

namespace Banks
{
    public class RandomDelayGrain : Grain
    {
        private int m_maxDelay = 120;

        public RandomDelayGrain() : base()
        {
        }

        [DefaultValue(120)]
        public int MaxDelay
        {
            get
            {
                return m_maxDelay;
            }
            set
            {
                // Clamping to 0..32767 means a value set here fits inside the 24-bit mask used in
                // SetSFXGrain2; for example, 40000 is stored as 32767.
                SetProperty<int>("MaxDelay", ref m_maxDelay, MathUtil.Clamp(value, 0, ushort.MaxValue >> 1));
            }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_RAND_DELAY;
        }

        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            ref Runtime.SFXGrain2._op_data opData = ref sfxGrain2.OpcodeData;
            // Merges the delay into the low 24 bits of the opcode without clearing bits already
            // set there; a delay of 120 adds 0x78.
            opData.Opcode |= (uint)(this.MaxDelay & 0xffffff);
            // For PS3 the first and third micro-op arguments are exchanged, and this happens after
            // the delay has been merged in.
            if (platform == Platform.PS3)
            {
                sbyte tmp = sfxGrain2.OpcodeData.MicroOp.Arg0;
                sfxGrain2.OpcodeData.MicroOp.Arg0 = sfxGrain2.OpcodeData.MicroOp.Arg2;
                sfxGrain2.OpcodeData.MicroOp.Arg2 = tmp;
            }
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("max-delay", MaxDelay.ToString());
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Assigns the field directly, so the value from the file does not go through the
            // setter's clamp or the SetProperty call.
            m_maxDelay = int.Parse(XmlUtil.ReadElement(reader, "max-delay"));
        }
    }

    public class IncrementRegisterGrain : Grain
    {
        private int m_register;

        public IncrementRegisterGrain() : base()
        {
        }

        [DefaultValue(0)]
        public int Register
        {
            get
            {
                return m_register;
            }
            set
            {
                // Kept in -64..3, so the sbyte cast in SetSFXGrain2 keeps the value exactly.
                SetProperty<int>("Register", ref m_register, MathUtil.Clamp(value, -64, 3));
            }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_INC_REGISTER;
        }

        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)this.Register;
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            int register = m_register;
            // Files older than 1.21 take the narrower range -32..3, so a register of -50 is saved
            // there as -32 while the value in memory stays -50.
            if (fileVersion < new Version(1, 21))
            {
                register = MathUtil.Clamp(register, -32, 3);
            }
            writer.WriteElementString("register", register.ToString());
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            m_register = int.Parse(XmlUtil.ReadElement(reader, "register"));
        }
    }

    /// <summary>
    /// Plain value holder for one IIR filter's settings; the properties store whatever they are
    /// given, with no range checks.
    /// </summary>
    public struct IirFilter
    {
        private IirFilterType m_type;
        private float m_cutoff;
        private float m_resonance;
        private float m_bandwidth;
        private float m_slope;
        private float m_gain;

        /// <summary>
        /// Sets the cutoff to 21 and the resonance, bandwidth, slope and gain to 1 for the given
        /// type, whereas default(IirFilter) has all fields zeroed.
        /// </summary>
        public IirFilter(IirFilterType type)
        {
            m_type = type;
            m_cutoff = 21;
            m_resonance = 1;
            m_bandwidth = 1;
            m_slope = 1;
            m_gain = 1;
        }

        public IirFilterType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public float Cutoff
        {
            get { return m_cutoff; }
            set { m_cutoff = value; }
        }

        public float Resonance
        {
            get { return m_resonance; }
            set { m_resonance = value; }
        }

        public float Bandwidth
        {
            get { return m_bandwidth; }
            set { m_bandwidth = value; }
        }

        public float Slope
        {
            get { return m_slope; }
            set { m_slope = value; }
        }

        public float Gain
        {
            get { return m_gain; }
            set { m_gain = value; }
        }

        public override string ToString()
        {
            return m_type.ToString();
        }

        /// <summary>
        /// Shared instance of type None that carries the constructor's starting values.
        /// </summary>
        public static readonly IirFilter Default = new IirFilter(IirFilterType.None);
    }

    public class GotoRandomMarkerGrain : Grain
    {
        public enum RandomMode
        {
            Random,
            HistoryNoRepeat,
        }

        private int m_numberMin;
        /// <summary>
        /// The marker range starts as 0..127, the full range the setters allow.
        /// </summary>
        private int m_numberMax = 127;
        private RandomMode m_mode = RandomMode.Random;
        /// <summary>
        /// History size written into the extended payload; the setter keeps it in 1..16.
        /// </summary>
        private int m_historyLength = 16;

        public GotoRandomMarkerGrain()
            : base()
        {
        }

        [DefaultValue(0)]
        public int NumberMin
        {
            get
            {
                return m_numberMin;
            }
            set
            {
                // Min and max are clamped independently and may end up reversed, so the code that
                // uses them orders the pair with Math.Min and Math.Max.
                SetProperty<int>("NumberMin", ref m_numberMin, MathUtil.Clamp(value, 0, 127));
            }
        }

        [DefaultValue(0)]
        public int NumberMax
        {
            get
            {
                return m_numberMax;
            }
            set
            {
                SetProperty<int>("NumberMax", ref m_numberMax, MathUtil.Clamp(value, 0, 127));
            }
        }

        public RandomMode Mode
        {
            get
            {
                return m_mode;
            }
            set
            {
                SetProperty<RandomMode>("Mode", ref m_mode, value);
            }
        }

        public int HistoryLength
        {
            get
            {
                return m_historyLength;
            }
            set
            {
                SetProperty<int>("HistoryLength", ref m_historyLength, MathUtil.Clamp(value, 1, 16));
            }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            // The extended type is chosen only for HistoryNoRepeat on platforms other than PS2;
            // PS2 always gets the plain type, so its mode setting is not used.
            return (Mode == RandomMode.Random || platform == Platform.PS2)
                ? (byte)Runtime.SFX_GRAIN_TYPE_GOTO_RANDOM_MARKER : (byte)Runtime.SFX_GRAIN_TYPE_GOTO_RANDOM_MARKER_EX;
        }

        public override int GetPayloadSize(Platform platform)
        {
            // Must agree with GetRuntimeType, because the payload exists exactly when the extended
            // type is used.
            return (Mode == RandomMode.Random || platform == Platform.PS2)
                ? 0 : System.Runtime.InteropServices.Marshal.SizeOf(typeof(Runtime.RandomMarkerExParams));
        }

        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            // Orders the range, so NumberMin 10 with NumberMax 3 gives arguments 3 and 10.
            int firstMarker = Math.Min(this.NumberMin, this.NumberMax);
            int lastMarker = Math.Max(this.NumberMin, this.NumberMax);
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)firstMarker;
            sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)lastMarker;
        }

        protected override void WritePayload(Stream payloadStream, Platform platform, int waveformBaseAddr)
        {
            int firstMarker = Math.Min(this.NumberMin, this.NumberMax);
            int lastMarker = Math.Max(this.NumberMin, this.NumberMax);
            // History cannot exceed the span between the markers: the range 3..10 with
            // HistoryLength 16 gives 7, and equal markers give 0.
            int historyLength = Math.Min(this.HistoryLength, lastMarker - firstMarker);

            Runtime.RandomMarkerExParams sfxRandomMarkerEx;
            sfxRandomMarkerEx = new Runtime.RandomMarkerExParams();
            sfxRandomMarkerEx.Init();
            sfxRandomMarkerEx.first_marker = (sbyte)firstMarker;
            sfxRandomMarkerEx.last_marker = (sbyte)lastMarker;
            // Stores the enum's ordinal, so Random is written as 0 and HistoryNoRepeat as 1.
            sfxRandomMarkerEx.mode = (sbyte)this.Mode;
            sfxRandomMarkerEx.history_length = (sbyte)historyLength;
            // Every written payload starts with a history index of zero.
            sfxRandomMarkerEx.history_index = 0;
            // The last argument is true only for PS3 targets.
            MarshalUtil.Write(payloadStream, sfxRandomMarkerEx, platform == Platform.PS3);
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("number-min", NumberMin.ToString());
            writer.WriteElementString("number-max", NumberMax.ToString());
            // Mode and history length exist only from format 1.14; older files omit them, and when
            // such a file is read the fields keep their current values, Random and 16 on a newly
            // constructed grain.
            if (fileVersion >= new Version(1, 14))
            {
                writer.WriteElementString("random-mode", ((int)Mode).ToString());
                writer.WriteElementString("history-length", HistoryLength.ToString());
            }
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            m_numberMin = int.Parse(XmlUtil.ReadElement(reader, "number-min"));
            m_numberMax = int.Parse(XmlUtil.ReadElement(reader, "number-max"));
            if (fileVersion >= new Version(1, 14))
            {
                m_mode = (RandomMode)int.Parse(XmlUtil.ReadElement(reader, "random-mode"));
                m_historyLength = int.Parse(XmlUtil.ReadElement(reader, "history-length"));
            }
        }
    }

    public class AddPitchbendGrain : Grain
    {
        private int m_pitchBlend;

        public AddPitchbendGrain() : base()
        {
        }

        [DefaultValue(0)]
        public int Pitchbend
        {
            get
            {
                return m_pitchBlend;
            }
            set
            {
                // Clamped to the sbyte range -128..127, so the cast in SetSFXGrain2 keeps the
                // value exactly.
                SetProperty<int>("Pitchbend", ref m_pitchBlend, MathUtil.Clamp(value, sbyte.MinValue, sbyte.MaxValue));
            }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_ADD_PB;
        }

        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)this.Pitchbend;
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("pitchbend", Pitchbend.ToString());
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            m_pitchBlend = int.Parse(XmlUtil.ReadElement(reader, "pitchbend"));
        }
    }

    /// <summary>
    /// Event-raising list specialised to grains; it adds no members of its own.
    /// </summary>
    public class GrainList :
        ListWithEvents<Grain>
    {
        public GrainList() : base()
        {
        }
    }

    #region Miscellaneous Declarations

    public class StringUtil
    {
        /// <summary>
        /// Writes exactly len bytes at dest: up to len - 1 ASCII bytes of src, then zeros, so the
        /// result is zero-terminated whenever len is at least 1. With len 4, "abcdef" becomes a, b,
        /// c, 0 and "ab" becomes a, b, 0, 0. The caller must supply at least len writable bytes.
        /// </summary>
        public unsafe static void Copy(string src, byte* dest, int len)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(src);
            int i = 0;
            for (; i < len - 1 && i < bytes.Length; i++)
            {
                *dest++ = bytes[i];
            }
            for (; i < len; i++)
            {
                *dest++ = 0;
            }
        }
    }

    #endregion
}
