namespace Banks
{
    /// <summary>
    /// Marker step with no parameters; only its runtime type is written.
    /// </summary>
    public class OnStopGrain : Grain
    {
        public OnStopGrain()
        {
        }
        public override byte GetRuntimeType(Platform platform)
        {
            return 43; // CSound1::ON_STOP
        }
    }
}
