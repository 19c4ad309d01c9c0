/*
 * A grain that holds a marker number, stores it as the first argument of its runtime microop and
 * saves it as a "number" XML element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using RuntimeType = Banks.Runtime.BankHelper.OpGotoMarker;
using Pridaren.Utilities;

namespace Banks
{
	public class GotoMarkerGrain : Grain
	{
		private int m_number;

		public GotoMarkerGrain()
		{
		}

		[DefaultValue( 0 )]
		public int Number
		{
			get { return m_number; }
			// Clamped to 0-127 so the SByte cast in SetSFXGrain2 never wraps; 200 is stored as
			// 127.
			set { SetProperty<int>( "Number", ref m_number, MathUtil.Clamp( value, 0, 127 ) ); }
		}

		public override byte GetRuntimeType( Platform platform )
		{
			return (byte) RuntimeType.OpType_Program_Marker;
		}

		protected override void SetSFXGrain2( ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr )
		{
			sfxGrain2.OpcodeData.MicroOp.Arg0 = (SByte) Number;
		}

		protected override void WriteXmlSub( XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams )
		{
			writer.WriteElementString("number", Number.ToString());
		}

		protected override void ReadXmlSub( XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams )
		{
			// Loads the field directly, skipping SetProperty and the 0-127 clamp.
			m_number = Int32.Parse(XmlUtil.ReadElement(reader, "number"));
		}
	}
}
