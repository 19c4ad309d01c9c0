/*
 * A grain that sets a register to a value. Both numbers are clamped, packed as the two signed-byte
 * arguments of the microop and saved as "register" and "value" XML elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using RuntimeType = Banks.Runtime.BankHelper.OpSetRegister;
using Pridaren.Utilities;

namespace Banks
{
	public class SetRegisterGrain : Grain
	{
		private int m_register;
		private int m_value;

		public SetRegisterGrain()
		{
		}

		[DefaultValue( 0 )]
		public int Register
		{
			get { return m_register; }
			// Register stays in the range -64 to 3, so it always fits the SByte cast; -100 becomes
			// -64.
			set { SetProperty<int>( "Register", ref m_register, MathUtil.Clamp( value, -64, 3 ) ); }
		}

		[DefaultValue( 0 )]
		public int Value
		{
			get { return m_value; }
			// Clamped to the SByte range so the cast in SetSFXGrain2 loses nothing.
			set { SetProperty<int>( "Value", ref m_value, MathUtil.Clamp( value, SByte.MinValue, SByte.MaxValue ) ); }
		}

		public override byte GetRuntimeType( Platform platform )
		{
			return (byte) RuntimeType.OpType_Set_Register_Value;
		}

		protected override void SetSFXGrain2( ref Runtime.SFXGrain2 sfxGrain2, Platform platform, int waveformBaseAddr )
		{
			sfxGrain2.OpcodeData.MicroOp.Arg0 = (SByte) Register;
			sfxGrain2.OpcodeData.MicroOp.Arg1 = (SByte) Value;
		}

		protected override void WriteXmlSub( XmlWriter writer, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams )
		{
			int register = m_register;
			if( fileVersion < new Version( 1, 21 ) ) {
				// Files older than version 1.21 only get registers from -32 to 3, so -40 is
				// written as -32 while the grain keeps -40.
				register = MathUtil.Clamp( register, -32, 3 );
			}
			writer.WriteElementString( "register", register.ToString() );
			writer.WriteElementString( "value", Value.ToString() );
		}

		protected override void ReadXmlSub( XmlReader reader, Version fileVersion, IList<Waveform> waveforms, IList<StreamRef> streams )
		{
			// Both fields are loaded directly, without clamping or SetProperty.
			m_register = Int32.Parse( XmlUtil.ReadElement( reader, "register" ) );
			m_value = Int32.Parse( XmlUtil.ReadElement( reader, "value" ) );
		}
	}
}
