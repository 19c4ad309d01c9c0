/*
 * Parses a command line in one pass. Plain words fill the positional Arguments in order, and
 * dash-prefixed words are matched to Options. After the loop, every required option is checked. An
 * unknown key is registered as a custom option when first seen, so a later repeat of that key
 * finds it.
 */
using System;
using System.IO;

namespace Home.Core.CommandLine
{
    /// <summary>
    /// Parses a program's command line into positional arguments and options
    /// ("-k value", "--long value" or "--long=value").
    /// </summary>
    public class CommandLineFramework
    {
        private readonly string m_name;
        private readonly string m_description;
        private readonly Version m_version;
        private readonly Arguments m_arguments = new Arguments();
        private readonly Options m_options = new Options();

        /// <summary>
        /// The default name is the program's file name without its extension, taken from the
        /// AppDomain's friendly name.
        /// </summary>
        public CommandLineFramework()
            : this(Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName), "", new Version(1, 0))
        {
        }

        public CommandLineFramework(string name, string description, Version version)
        {
            m_name = name;
            m_description = description;
            m_version = version;
        }

        public Arguments Arguments { get { return m_arguments; } }
        public Options Options { get { return m_options; } }
        public bool Verbose { get; set; }

        public void PrintHeader(TextWriter writer)
        {
            writer.WriteLine("{0} {1}", m_name, m_version);
            if (m_description.Length > 0)
                writer.WriteLine(m_description);
        }

        /// <summary>
        /// Reads the arguments. An option that was not registered is added as a custom one.
        /// Throws ArgumentException when a value is missing or fails its validation, or a
        /// required option is absent.
        /// </summary>
        public void Run(string[] args)
        {
            int position = 0;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                // A lone "-" or a word without a leading dash is positional, and the position
                // counter advances even when no name is registered at that index.
                if (!arg.StartsWith("-") || arg.Length < 2)
                {
                    m_arguments.Set(position++, arg);
                    continue;
                }

                // TrimStart strips any number of leading dashes, so "-k", "--k" and "---k" all
                // look up the key "k".
                string key = arg.TrimStart('-');
                string value = null;
                int equals = key.IndexOf('=');
                if (equals >= 0)
                {
                    value = key.Substring(equals + 1);
                    key = key.Substring(0, equals);
                }

                Option option = m_options.Find(key);
                if (option == null)
                {
                    option = new Option(key, key, "", true, false, null);
                    option.IsCustom = true;
                    m_options.Register(option);
                }
                // An inline "=value" takes precedence. Otherwise an option that takes a value
                // consumes the next word: "--out file.txt" reads "file.txt", and that word is not
                // treated as positional.
                if (value == null && option.TakesValue)
                {
                    if (i + 1 >= args.Length)
                        throw new ArgumentException("Option " + arg + " needs a value.");
                    value = args[++i];
                }
                option.Provide(value);
            }

            // Required options are checked only after every word is read, so they may appear
            // anywhere on the line.
            foreach (Option option in m_options.RegisteredOptions)
            {
                if (option.Required && !option.Provided)
                    throw new ArgumentException("Option -" + option.ShortKey + " (--" + option.LongKey + ") is required.");
            }
        }
    }
}
