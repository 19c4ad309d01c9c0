using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Home.Scripting.ServiceHelper
{
    /// <summary>
    /// A help request from a script console: the text after "help", and the stream the answer is
    /// written to.
    /// </summary>
    public class PythonHelpCommandArgs : EventArgs
    {
        public PythonHelpCommandArgs(Stream stream, string command)
        {
            Stream = stream;
            Command = command;
        }

        public Stream Stream { get; private set; }
        public string Command { get; private set; }
    }

    /// <summary>
    /// Answers help requests about the types a script console registered: no name gives the overview,
    /// a type's name (short or full) its documentation.
    /// </summary>
    public class HelpServiceProvider
    {
        private readonly Dictionary<Assembly, List<Type>> m_types;
        private readonly Documentation.Documentation m_documentation;

        public HelpServiceProvider(Dictionary<Assembly, List<Type>> types)
        {
            m_types = types;
            m_documentation = new Documentation.Documentation(types);
        }

        public void HandleHelpCommand(object sender, PythonHelpCommandArgs args)
        {
            string name = args.Command.Trim();
            string text;
            if (name.Length == 0)
            {
                text = m_documentation.Overview();
            }
            else
            {
                Type type = m_types.Values.SelectMany(t => t).FirstOrDefault(t => t.Name == name || t.FullName == name);
                text = type == null ? "No help for " + name : m_documentation.Describe(type);
            }

            StreamWriter writer = new StreamWriter(args.Stream);
            writer.Write(text);
            writer.Flush();
        }
    }
}
