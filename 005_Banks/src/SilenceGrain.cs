/*
 * Grain with no settings of its own that reports a fixed runtime type code.
 */
namespace Banks
{
    public class SilenceGrain : Grain
    {
        public override byte GetRuntimeType(Platform platform)
        {
            return 42;
        }
    }
}
