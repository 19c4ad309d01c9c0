/*
 * Declares a grain that reports the wait-sfx-voices runtime type and adds no fields of its own.
 */
using Pridaren.Utilities;
using static Banks.Runtime;

namespace Banks
{
	/// <summary>
	/// A wait-sfx-voices grain.
	/// </summary>
	public class WaitVoicesGrain : Grain
	{
        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)SfxGrainType.WAIT_SFX_VOICES;
        }
	}
}
