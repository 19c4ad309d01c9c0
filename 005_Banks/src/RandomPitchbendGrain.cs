/*
 * Grain holding a pitch-bend percentage clamped to 0–100. It is written as the first micro-op
 * argument of the runtime grain record and as a percent element in XML.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Pridaren.Utilities;

namespace Banks
{
	public class RandomPitchbendGrain : Grain
	{
		int m_percent = 100;

		public RandomPitchbendGrain() 
		{
		}

		[DefaultValue(100)]
		public int Percent
		{
			get
			{
				return m_percent;
			}
			set
			{
				// Out-of-range values are clamped, so setting 150 stores 100 and −5 stores 0.
				SetProperty("Percent", ref m_percent, MathUtil.Clamp(value, 0, 100));
			}
		}

		public override byte GetRuntimeType(Platform platform)
		{
			return (byte)Runtime.SFXOpcode.RandomPitchbend;
		}

		protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr)
		{
			// The cast to sbyte keeps the value because the setter holds it within 0–100.
			sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Percent;
		}

		#region XML Import / Export

		protected override void WriteXmlSub(XmlWriter writer, System.Version fileVersion, IList<Waveform> waveforms,
			IList<StreamRef> streams)
		{
			writer.WriteElementString("percent", Percent.ToString());
		}

		protected override void ReadXmlSub(XmlReader reader, System.Version fileVersion, IList<Waveform> waveforms,
			IList<StreamRef> streams)
		{
			// Assigns the field directly, so a value read from XML is not clamped.
			m_percent = int.Parse(XmlUtil.ReadElement(reader, "percent"));
		}

		#endregion
	}
}
