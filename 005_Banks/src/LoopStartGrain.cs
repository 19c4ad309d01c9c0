/*
 * Grain with no data of its own whose runtime type is the loop-start opcode.
 */
using Pridaren.Utilities;

namespace Banks
{
	public class LoopStartGrain : Grain
	{
        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)Runtime.SFXOpcode.LoopStart;
        }
	}
}
