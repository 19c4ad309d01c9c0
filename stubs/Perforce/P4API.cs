// Stands in for Perforce's .NET client (P4API): the members this project's programs call, run
// against the depot folder of the Perforce stand-in (Depot.cs). Errors throw.
using System.Collections.Generic;
using System.Linq;
using Perforce;

namespace P4API
{
    /// <summary>Port, User and Client come from P4PORT, P4USER and P4CLIENT.</summary>
    public class P4Connection
    {
        private Depot m_depot;

        public void Connect()
        {
            m_depot = new Depot(Depot.Setting("P4PORT", ""), Depot.Setting("P4USER", System.Environment.UserName),
                Depot.Setting("P4CLIENT", System.Environment.MachineName));
        }

        public P4RecordSet Run(string command, params string[] args)
        {
            if (m_depot == null)
                throw new P4Exception("Not connected.");
            return new P4RecordSet(m_depot.Run(command, args, null));
        }
    }

    public class P4RecordSet
    {
        public P4RecordSet(Result result)
        {
            Records = result.Records.Select(r => new P4Record(r)).ToArray();
        }

        public P4Record[] Records { get; private set; }
    }

    public class P4Record
    {
        private readonly Dictionary<string, string> m_fields;

        public P4Record(Dictionary<string, string> fields)
        {
            m_fields = fields;
        }

        public string this[string name]
        {
            get { return m_fields[name]; }
        }
    }
}
