/*
 * A grain with no settings or payload that reports only the STOP runtime type.
 */
using Pridaren.Pipelines;
using Pridaren.Utilities;
using SoundFiles;

namespace Banks
{
    public class StopGrain : Grain
    {
        public StopGrain()
        {
        }

        public override byte GetRuntimeType(Platform platform)
        {
            return (byte)Runtime.RuntimeType.STOP;
        }
    }
}
