/*
 * Parses a command line into typed argument values against descriptors registered on one shared
 * parser instance. AddArgument turns each descriptor into an Argument through ArgumentCreator and
 * keeps it in registration order. Run must come after every AddArgument: it walks the words as
 * name/value pairs, converts each value to its argument's type and marks the argument found. It
 * then gives every unfound argument its default, or throws if the argument is required. GetUsage
 * lists the same arguments in the same order.
 */
using System;
using System.Collections.Generic;

namespace ArgParserLib
{
    /// <summary>
    /// Parses a command line of "-name value" pairs against the added descriptors; an argument
    /// may be given by its full or its short name.
    /// </summary>
    public class ArgParser
    {
        private static ArgParser s_Instance = new ArgParser();
        /// <summary>
        /// Registration order decides which argument GetArgument matches first and the order of the
        /// usage lines.
        /// </summary>
        private List<Argument> m_Arguments = new List<Argument>();

        public static ArgParser Instance
        {
            get { return s_Instance; }
        }

        public void AddArgument(ArgDescriptor desc)
        {
            m_Arguments.Add(ArgumentCreator.Instance.Create(desc));
        }

        /// <summary>
        /// Full or short name, without the dash; null when no such argument was added.
        /// </summary>
        public Argument GetArgument(string name)
        {
            foreach (Argument arg in m_Arguments)
            {
                // The ShortName length check keeps an argument without a short name from matching
                // an empty name; for example, a lone "-" trims to "".
                if (String.Equals(arg.FullName, name, StringComparison.OrdinalIgnoreCase) ||
                    (arg.ShortName.Length > 0 && String.Equals(arg.ShortName, name, StringComparison.OrdinalIgnoreCase)))
                    return arg;
            }
            return null;
        }

        public void Run(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // TrimStart removes every leading dash, so "-out" and "--out" both give "out".
                string name = args[i].TrimStart('-');
                Argument arg = GetArgument(name);
                // An unchanged length means the word had no leading dash, so a bare value in name
                // position is rejected too.
                if (arg == null || name.Length == args[i].Length)
                    throw new ArgParserUnexpectedArgumentException(name);
                // A name as the last word has no value; it is reported with an empty value text.
                if (i + 1 >= args.Length)
                    throw new ArgParserBadValueException(arg.FullName, String.Empty);
                string text = args[++i];
                try
                {
                    // InvariantCulture makes "1.5" parse as a double whatever the machine's
                    // locale. Any conversion failure, whether format, cast or overflow, is
                    // rethrown as a bad value for this argument.
                    arg.SetValue(Convert.ChangeType(text, arg.ValueType, System.Globalization.CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    throw new ArgParserBadValueException(arg.FullName, text);
                }
                arg.MarkAsFound();
            }
            // Runs after all pairs, so an argument given anywhere on the line counts as found.
            foreach (Argument arg in m_Arguments)
            {
                if (arg.Found)
                    continue;
                if (arg.Required)
                    throw new ArgParserMissingRequiredException(arg.FullName);
                arg.SetFromDefault();
            }
        }

        public string[] GetUsage()
        {
            List<string> lines = new List<string>();
            lines.Add("Usage: " + System.IO.Path.GetFileName(Environment.GetCommandLineArgs()[0]) + " [arguments]");
            foreach (Argument arg in m_Arguments)
            {
                string names = arg.ShortName.Length > 0 ? "-" + arg.FullName + "|-" + arg.ShortName : "-" + arg.FullName;
                lines.Add(String.Format("  {0} <{1}>{2}  {3}", names, arg.ValueType.Name, arg.Required ? " (required)" : "", arg.Description));
            }
            return lines.ToArray();
        }
    }
}
