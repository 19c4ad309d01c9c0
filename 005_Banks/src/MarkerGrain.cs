/*
 * Holds a single marker number and emits it inside the grain's own opcode arguments rather than as
 * a separate payload. It also has a one-element XML form for the project file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Pridaren.Utilities;

namespace Banks
{
    public class MarkerGrain : Grain
    {
        int m_number;
        public MarkerGrain()
        {
        }
        [DefaultValue(0)]
        public int Number
        {
            get
            {
                return m_number;
            }
            set
            {
                // The 0..127 range fits a signed byte, so the cast into Arg0 keeps the value
                // intact.
                SetProperty<int>("Number", ref m_number, MathUtil.Clamp(value, 0, 127));
            }
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_MARKER; // CSound1::MARKER
        }
        protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Number;
        }
        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("number", Number.ToString());
        }
        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // Assigns the field directly, so a number read from the file is not clamped.
            m_number = Int32.Parse(XmlUtil.ReadElement(reader, "number"));
        }
    }
}
