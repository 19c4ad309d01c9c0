/*
 * Grain that sets a pitchbend amount. The setter clamps the value to -128..127 so it fits the
 * signed byte argument written into the runtime grain. The value is stored in XML as a single
 * element.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using Pridaren.Utilities;
using static Banks.Runtime;

namespace Banks
{
	/// <summary>
	/// A set-pitchbend grain.
	/// </summary>
	public class SetPitchbendGrain : Grain
	{
        private int m_pitchbend = 0;

        [DefaultValue(0)]
        public int Pitchbend
        {
            get { return m_pitchbend; }
            set { SetProperty("Pitchbend", ref m_pitchbend, MathUtil.Clamp(value, -128, 127)); }
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)SfxGrainType.SET_PITCHBEND;
        }

        protected override void SetSFXGrain2(ref SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
        {
            // The setter's clamp keeps the value within sbyte range, so this cast does not change
            // it.
            sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Pitchbend;
        }

        protected override void WriteXmlSub(XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            writer.WriteElementString("pitchbend", Pitchbend.ToString());
        }

        protected override void ReadXmlSub(XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams)
        {
            // This assigns the field directly, bypassing the setter's clamp and SetProperty.
            m_pitchbend = int.Parse(XmlUtil.ReadElement(reader, "pitchbend"));
        }
	}
}
