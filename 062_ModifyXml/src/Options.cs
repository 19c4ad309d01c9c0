/*
 * Parses command-line flags into one shared settings object that Program reads after
 * ProcessCommandLine has run. Each recognized flag takes the argument after it as its value.
 * Repeated -file or -value flags keep the last one, while each -xpath adds to an ordered list.
 * Unrecognized arguments are ignored.
 */
using System.Collections.Generic;

namespace ModifyXml
{
    public class Options
    {
        static public Options Get { get { return _options; } }

        public string File { get { return m_file; } }
        public List<string> XPath { get { return m_xpath; } }
        public string Value { get { return m_value; } set { m_value = value; } }

        public void ProcessCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];

                // If a flag is the last argument, its value becomes the empty string.
                string next = (i + 1 >= args.Length) ? "" : args[i + 1];

                switch (arg)
                {
                    case "-file":
                        m_file = next;
                        // Skips the consumed value so it is not read as a flag.
                        i++;
                        break;

                    case "-xpath":
                        m_xpath.Add(next);
                        i++;
                        break;

                    case "-value":
                        m_value = next;
                        i++;
                        break;

                }
            }
        }

        private string m_file = "";
        private List<string> m_xpath = new List<string>();
        private string m_value = "";

        private static Options _options = new Options();
    }


}
