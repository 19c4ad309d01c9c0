/*
 * Declares a grain with no settings, whose only override reports the on-stop marker runtime type.
 */
namespace Banks
{
    public class OnStopGrain : Grain
    {
        public OnStopGrain()
        {
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_ON_STOP_MARKER; // CSound1::ON_STOP
        }
    }
}
