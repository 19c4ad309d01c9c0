/*
 * Defines two register grains that pack their settings into the signed byte arguments of the grain
 * opcode instead of a payload. One copies between two registers; the other picks a random value
 * within a range. Both store settings through clamping setters and write XML that narrows register
 * numbers for files older than 1.21. Both read those values back straight into fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Pridaren.Utilities;

namespace Banks
{
    public class CopyRegisterGrain : Grain
    {
        int m_srcRegister;
        /// <summary>
        /// A new grain copies from register 0 into register 1.
        /// </summary>
        int m_dstRegister = 1;

        public CopyRegisterGrain()
        {
        }
        [DefaultValue(0)]
        public int SrcRegister
        {
            get
            {
                return m_srcRegister;
            }
            set
            {
                // Clamping to -64..3 keeps each register number within sbyte range for the opcode
                // arguments.
                SetProperty<int>("SrcRegister", ref m_srcRegister, MathUtil.Clamp(value, -64, 3));
            }
        }
        [DefaultValue(0)]
        public int DstRegister
        {
            get
            {
                return m_dstRegister;
            }
            set
            {
                SetProperty<int>("DstRegister", ref m_dstRegister, MathUtil.Clamp(value, -64, 3));
            }
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_COPY_REGISTER; // CSound1::COPY_REGISTER
        }
        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)SrcRegister;
            sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)DstRegister;
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            int srcRegister = m_srcRegister;
            int dstRegister = m_dstRegister;

            // Files older than 1.21 only hold registers from -32 to 3, so -50 is written as -32.
            // The grain's own fields stay unchanged.
            if (fileVersion < new Version(1, 21))
            {
                srcRegister = MathUtil.Clamp(srcRegister, -32, 3);
                dstRegister = MathUtil.Clamp(dstRegister, -32, 3);
            }

            writer.WriteElementString("src-register", srcRegister.ToString());
            writer.WriteElementString("dst-register", dstRegister.ToString());
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Read values go straight into fields, skipping the setters' clamps.
            m_srcRegister = Int32.Parse(XmlUtil.ReadElement(reader, "src-register"));
            m_dstRegister = Int32.Parse(XmlUtil.ReadElement(reader, "dst-register"));
        }
    }
    public class RandomRegisterGrain : Grain
    {
        int m_register = 0;
        int m_valueMin = 0;
        /// <summary>
        /// A new grain draws from 0 to 10.
        /// </summary>
        int m_valueMax = 10;

        public RandomRegisterGrain()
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
                SetProperty<int>("Register", ref m_register, MathUtil.Clamp(value, -64, 3));
            }
        }
        [DefaultValue(0)]
        public int ValueMin
        {
            get
            {
                return m_valueMin;
            }
            set
            {
                // Both bounds are clamped to -128..127, exactly the sbyte range they are cast
                // into.
                SetProperty<int>("ValueMin", ref m_valueMin, MathUtil.Clamp(value, -128, 127));
            }
        }
        [DefaultValue(10)]
        public int ValueMax
        {
            get
            {
                return m_valueMax;
            }
            set
            {
                SetProperty<int>("ValueMax", ref m_valueMax, MathUtil.Clamp(value, -128, 127));
            }
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_SET_REGISTER_RAND; // CSound1::RANDOM_REGISTER
        }
        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            // Bounds are ordered at emit time, so ValueMin 10 with ValueMax 3 still yields Arg1 =
            // 3 and Arg2 = 10. The stored properties are left as entered.
            int min = Math.Min(ValueMin, ValueMax);
            int max = Math.Max(ValueMin, ValueMax);

            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Register;
            sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)min;
            sfxGrain2.OpcodeData.MicroOp.Arg2 = (sbyte)max;
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            int register = m_register;

            // Only the register is narrowed for old files; the value bounds are written as stored.
            if (fileVersion < new Version(1, 21))
            {
                register = MathUtil.Clamp(register, -32, 3);
            }

            writer.WriteElementString("register", register.ToString());
            writer.WriteElementString("value-min", ValueMin.ToString());
            writer.WriteElementString("value-max", ValueMax.ToString());
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Fields are set directly, so bounds from the file are neither clamped nor reordered
            // until SetSFXGrain2 orders them.
            m_register = Int32.Parse(XmlUtil.ReadElement(reader, "register"));
            m_valueMin = Int32.Parse(XmlUtil.ReadElement(reader, "value-min"));
            m_valueMax = Int32.Parse(XmlUtil.ReadElement(reader, "value-max"));
        }
    }
}
