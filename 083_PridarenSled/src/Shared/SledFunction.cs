namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// A function of a script: its name and the line it is defined on.
    /// </summary>
    public interface ISledFunction
    {
        string Name { get; }
        int LineDefined { get; }
    }

    public class SledFunction : ISledFunction
    {
        public SledFunction(string name, int lineDefined)
        {
            Name = name;
            LineDefined = lineDefined;
        }

        public string Name { get; private set; }
        public int LineDefined { get; private set; }
    }
}
