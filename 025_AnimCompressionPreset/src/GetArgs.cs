/*
 * Reads the input path, output path and preset from command-line flags, each taking the following
 * argument as its value. The preset is normalized when read, and only the preset is checked for
 * validity.
 */
using Home.Dcc.Animation;

namespace AnimCompressionPreset
{
    public class GetArgs
    {
        string m_in = "";
        string m_out = "";
        string m_preset = "";

        public string In
        {
            get { return m_in; }
        }

        public string Out
        {
            get { return m_out; }
        }

        public string Preset
        {
            get { return m_preset; }
        }

        public GetArgs(string[] args)
        {
            // The loop advances one argument at a time, so a value that equals a flag is also read
            // as a key.
            for (int i = 0; i < args.Length; i++)
            {
                string key = args[i];
                // A flag given as the last argument gets an empty value.
                string val = i + 1 >= args.Length ? "" : args[i + 1];

                // A flag repeated later overrides the earlier value; unknown arguments are
                // ignored.
                switch (key)
                {
                    case "-i":
                    case "-in":
                        m_in = val;
                        break;
                    case "-o":
                    case "-out":
                        m_out = val;
                        break;
                    case "-p":
                    case "-preset":
                        m_preset = val;
                        m_preset = CompressionPresetNormalizing.RemoveCapsAndSpaces(m_preset);
                        break;
                    default:
                        break;
                }
            }
        }

        public bool IsPresetValid()
        {
            if (CompressionPresetNormalizing.IsPresetValid(m_preset))
                return true;

            return false;
        }
    }

}
