// Stands in for Perforce's COM client (P4COM): the members this project's programs call, run against
// the depot folder of the Perforce stand-in (Depot.cs). Errors throw; warnings come back as lines.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Perforce;

namespace P4COM
{
    public interface p4
    {
        string Port { get; set; }
        string User { get; set; }
        string Client { get; set; }
        string Password { get; set; }
        void ParseForms();
        void Connect();
        void Disconnect();
        string[] run(string command);
        string get_Var(string name);
        void set_Var(string name, string value);
        void set_ArrayVar(string name, ref Array values);
    }

    /// <summary>
    /// Port, User and Client start from P4PORT, P4USER and P4CLIENT. With ParseForms, a "-o" command
    /// fills the form variables and a "-i" command saves them.
    /// </summary>
    public class p4Class : p4
    {
        private Depot m_depot;
        private bool m_parseForms;
        private Dictionary<string, string> m_vars = new Dictionary<string, string>();

        public string Port { get; set; } = Depot.Setting("P4PORT", "");
        public string User { get; set; } = Depot.Setting("P4USER", Environment.UserName);
        public string Client { get; set; } = Depot.Setting("P4CLIENT", Environment.MachineName);
        public string Password { get; set; }

        public void ParseForms()
        {
            m_parseForms = true;
        }

        public void Connect()
        {
            m_depot = new Depot(Port, User, Client);
        }

        public void Disconnect()
        {
            m_depot = null;
        }

        /// <summary>Runs a command line such as "edit file"; double quotes keep a spaced argument whole.</summary>
        public string[] run(string command)
        {
            if (m_depot == null)
                throw new P4Exception("Not connected.");
            List<string> words = new List<string>();
            foreach (Match word in Regex.Matches(command, "\"([^\"]*)\"|(\\S+)"))
                words.Add(word.Groups[1].Success ? word.Groups[1].Value : word.Groups[2].Value);
            string[] args = words.GetRange(1, words.Count - 1).ToArray();
            Result result = m_depot.Run(words[0], args, m_parseForms && words.Contains("-i") ? m_vars : null);
            if (m_parseForms && result.Form != null)
                m_vars = result.Form;
            return result.Lines();
        }

        public string get_Var(string name)
        {
            string value;
            return m_vars.TryGetValue(name, out value) ? value : "";
        }

        public void set_Var(string name, string value)
        {
            m_vars[name] = value;
        }

        public void set_ArrayVar(string name, ref Array values)
        {
            List<string> lines = new List<string>();
            foreach (object value in values)
                lines.Add((string)value);
            m_vars[name] = string.Join("\n", lines);
        }
    }
}
