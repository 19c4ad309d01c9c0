namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// A debug target: a name to pick it by and the host and port its debug agent listens on.
    /// </summary>
    public class Target
    {
        public Target(string name, string host, int port)
        {
            Name = name;
            Host = host;
            Port = port;
        }

        public string Name { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
