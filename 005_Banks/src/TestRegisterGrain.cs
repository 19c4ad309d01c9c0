/*
 * Holds a register index, a comparison mode and a value for an if-else register test. The setters
 * clamp their input and assign through SetProperty, and the runtime form packs all three into the
 * micro-op arguments as signed bytes. XML writing and reading carry the same three fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using Pridaren.Utilities;

namespace Banks {
	
	/// <summary>
	/// TestRegisterGrain supports if else branching by comparing the value of
	/// a register to a specified value.
	/// </summary>
	public class TestRegisterGrain : Grain {
		
		public enum TestMode {
			LessThan,
			EqualTo,
			GreaterThan,
			NotEqualTo
		}
		
		private int m_register;
		private TestMode m_test = TestMode.EqualTo;
		private int m_value;
		
		public TestRegisterGrain() { }
		
		[DefaultValue(0)]
		public int Register {
			get { return m_register; }
			set {
				// Register is clamped to -64..3, so -100 becomes -64.
				SetProperty("Register", ref m_register, MathUtil.Clamp(value, -64, 3));
			}
		}
		
		[DefaultValue(TestMode.EqualTo)]
		public TestMode Test {
			get { return m_test; }
			set {
				SetProperty("Test", ref m_test, value);
			}
		}
		
		[DefaultValue(0)]
		public int Value {
			get { return m_value; }
			set {
				// Clamping to -128..127 keeps the later signed-byte cast from wrapping.
				SetProperty("Value", ref m_value, MathUtil.Clamp(value, -128, 127));
			}
		}
		
		public override byte GetRuntimeType(Platform platform) {
			return Runtime.SFX_GRAIN_TYPE_TEST_REGISTER;
		}
		
		protected override void SetSFXGrain2(ref Runtime.SFXGrain2 sfxGrain2,
			Platform platform, int waveformBaseAddr) {
			sfxGrain2.OpcodeData.MicroOp.Arg0 = (sbyte)Register;
			// The mode is written as its enum position, from LessThan = 0 to NotEqualTo = 3.
			sfxGrain2.OpcodeData.MicroOp.Arg1 = (sbyte)Test;
			sfxGrain2.OpcodeData.MicroOp.Arg2 = (sbyte)Value;
		}
		
		protected override void WriteXmlSub(System.Xml.XmlWriter writer, Version fileVersion,
			System.Collections.Generic.IList<Waveform> waveforms, System.Collections.Generic.IList<StreamRef> streams) {
			int register = m_register;
			// For files older than 1.21 the written register is narrowed to -32..3, so -40 is
			// saved as -32; the field itself keeps -40.
			if (fileVersion < new Version(1, 21)) {
				register = MathUtil.Clamp(register, -32, 3);
			}

			writer.WriteElementString("register", register.ToString());
			writer.WriteElementString("test", Test.ToString());
			writer.WriteElementString("value", Value.ToString());
		}
		
		protected override void ReadXmlSub(System.Xml.XmlReader reader, Version fileVersion,
			System.Collections.Generic.IList<Waveform> waveforms, System.Collections.Generic.IList<StreamRef> streams) {
			// Reading assigns the fields directly, skipping the setters' clamps and SetProperty.
			m_register = Int32.Parse(XmlUtil.ReadElement(reader, "register"));
			m_test = (TestMode)Enum.Parse(typeof(TestMode),
				XmlUtil.ReadElement(reader, "test"));
			m_value = Int32.Parse(XmlUtil.ReadElement(reader, "value"));
		}
	}
}
