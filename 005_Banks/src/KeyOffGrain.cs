/*
 * A grain with no data beyond its runtime type, the key-off opcode.
 */
using RuntimeKeyOff = Banks.Runtime.BankHelper.OpKeyOff;

namespace Banks
{
	public class KeyOffGrain : Grain
	{
		public override byte GetRuntimeType( Platform platform )
		{
			return (byte) RuntimeKeyOff.OpType_Program_KeyOff;
		}
	}
}
