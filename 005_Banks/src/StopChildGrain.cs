/*
 * Parent grain variant whose only difference is the stop-child runtime type.
 */
namespace Banks
{
    public class StopChildGrain : ParentGrain
    {
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_STOPCHILDSOUND;
        }
    }
}
