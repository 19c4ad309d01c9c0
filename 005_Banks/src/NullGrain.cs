/*
 * Declares a grain that reports the null-grain runtime type for every platform.
 */
using static Banks.Runtime;

namespace Banks
{
    /// <summary>
    /// A null grain.
    /// </summary>
    public class NullGrain : Grain
    {
        public override byte GetRuntimeType(Platform platform)
        {
            return(byte)SfxGrainType.NULL_GRAIN;
        }
    }
}
