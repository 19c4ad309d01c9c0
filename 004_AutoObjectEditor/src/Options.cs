/*
 * Holds the tool's settings as one shared object that is filled from the command line and then
 * read everywhere else through the static accessor. ProcessCommandLine walks the argument array,
 * matches each flag exactly and stores the value that follows it into a backing field. Most
 * settings can only be read after parsing. The source, localisation and response-file paths also
 * have setters, so later code can overwrite them.
 */
using System;

namespace AutoObjectEditor
{
    public class Options
    {
        /// <summary>
        /// One instance is created when the class is first used. Get always returns this same
        /// object, so any values set by ProcessCommandLine are seen by every caller.
        /// </summary>
        static Options _options = new Options();
        public static Options Get
        {
            get
            {
                return _options;
            }
        }

        /// <summary>
        /// Every string setting starts as an empty string rather than null, so a flag missing from
        /// the command line reads back as "".
        /// </summary>
        string m_configfile = "";
        public String ConfigFile { get { return m_configfile; } }

        string m_toolsRoot = "";
        public String ToolsRoot { get { return m_toolsRoot; } }

        string m_projectRoot = "";
        public String ProjectRoot { get { return m_projectRoot; } }

        string m_objectOptionsFile = "";
        public String ObjectOptionsFile { get { return m_objectOptionsFile; } }

        string m_objecttype = "";
        public String Objecttype { get { return m_objecttype; } }

        string m_objectOptions = "";
        public String ObjectOptions { get { return m_objectOptions; } }

        string m_localisationFile = "";

        /// <summary>
        /// This flag is false unless the command line passes exactly "1" after
        /// -useDefaultInventory.
        /// </summary>
        bool m_useDefaultInventory;
        public Boolean UseDefaultInventory { get { return m_useDefaultInventory; } }

        string m_sourceRel = "";

        /// <summary>
        /// Unlike the read-only settings above, this one and the paths below it can also be
        /// assigned after parsing.
        /// </summary>
        public String SourceRel
        {
            get { return m_sourceRel; }
            set { m_sourceRel = value; }
        }

        string m_sourceFile = "";

        public String SourceFile
        {
            get { return m_sourceFile; }
            set { m_sourceFile = value; }
        }

        string m_sourceExt = "";
        public String SourceExt
        {
            get { return m_sourceExt; }
            set { m_sourceExt = value; }
        }

        public String LocalisationFile
        {
            get { return m_localisationFile; }
            set { m_localisationFile = value; }
        }

        String m_p4responseFile = "";
        public String P4responseFile
        {
            get { return m_p4responseFile; }
            set { m_p4responseFile = value; }
        }

        String m_perforceManagerPath = "";
        public String PerforceManagerPath
        {
            get { return m_perforceManagerPath; }
            set { m_perforceManagerPath = value; }
        }

        /// <summary>
        /// Flags are matched case-sensitively and must match exactly, so "-ObjectType" is ignored.
        /// Unrecognised arguments are skipped one at a time. A repeated flag keeps its last value.
        /// For example, {"-objecttype", "Chair", "-useDefaultInventory", "1"} sets Objecttype to
        /// "Chair" and UseDefaultInventory to true.
        /// </summary>
        public void ProcessCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string argi = args[i];
                // When a flag is the last argument, its value becomes "". The i++ in that case
                // then pushes i past the end, which ends the loop.
                string arg1 = ((i + 1) >= args.Length) ? "" : args[i + 1];
                switch (argi)
                {
                    case "-configfile":
                        m_configfile = arg1;
                        i++;
                        break;
                    case "-projectRoot":
                        m_projectRoot = arg1;
                        i++;
                        break;
                    case "-toolsRoot":
                        m_toolsRoot = arg1;
                        i++;
                        break;
                    case "-objectoptionsfile":
                        m_objectOptionsFile = arg1;
                        i++;
                        break;
                    case "-objecttype":
                        m_objecttype = arg1;
                        i++;
                        break;
                    case "-objectOptions":
                        m_objectOptions = arg1;
                        i++;
                        break;
                    case "-useDefaultInventory":
                        // Any other value, including "true" or an empty string, gives false.
                        m_useDefaultInventory = arg1 == "1";
                        i++;
                        break;
                    case "-sourceRel":
                        m_sourceRel = arg1;
                        i++;
                        break;
                    case "-sourceFile":
                        m_sourceFile = arg1;
                        i++;
                        break;
                    case "-sourceExt":
                        m_sourceExt = arg1;
                        i++;
                        break;
                    case "-localisationFile":
                        m_localisationFile = arg1;
                        i++;
                        break;
                    case "-p4responseFile":
                        m_p4responseFile = arg1;
                        i++;
                        break;
                    case "-perforceManagerPath":
                        m_perforceManagerPath = arg1;
                        i++;
                        break;
                }
            }
        }
    }
}
