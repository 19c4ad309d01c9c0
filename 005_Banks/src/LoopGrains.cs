/*
 * Two grains that carry no data and differ only in the runtime opcode they report: loop end and
 * loop continue.
 */
using RuntimeLoopEnd = Banks.Runtime.BankHelper.OpLoopEnd;
using RuntimeLoopCont = Banks.Runtime.BankHelper.OpLoopContinue;

namespace Banks
{
	public class LoopEndGrain : Grain
	{
		public override byte GetRuntimeType( Platform platform )
		{
			return (byte) RuntimeLoopEnd.OpType_Program_LoopEnd;
		}
	}

	public class LoopContinueGrain : Grain
	{
		public override byte GetRuntimeType( Platform platform )
		{
			return (byte) RuntimeLoopCont.OpType_Program_LoopContinue;
		}
	}
}
