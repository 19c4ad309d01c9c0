namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// A breakpoint as the debug target knows it: the script's path relative to the asset
    /// directory, its line and an optional condition (null for none).
    /// </summary>
    public interface ISledNetBreakpoint
    {
        string File { get; }
        int Line { get; }
        string Condition { get; }
    }

    public class SledNetBreakpoint : ISledNetBreakpoint
    {
        public SledNetBreakpoint(string file, int line, string condition)
        {
            File = file;
            Line = line;
            Condition = condition;
        }

        public string File { get; private set; }
        public int Line { get; private set; }
        public string Condition { get; private set; }
    }
}
