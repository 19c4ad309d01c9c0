/*
 * Turns the program's argument array into export settings: a pipeline name, a list of group names
 * and a silent flag. Each -alias value goes straight on to the given string resolver.
 * ProgressForm.Start calls ProcessCommandLine once, before the pipeline runs, and later reads
 * these properties.
 */
using System;
using System.Collections.Generic;

namespace HomeExporter
{
    internal class CommandOptions
    {
        #region Attributes

        private bool m_bSilent;
        private string m_pipelineName;
        /// <summary>
        /// Groups named by -group, kept in argument order; duplicates are kept too.
        /// </summary>
        private List<string> m_groupList;

        #endregion //Attributes

        #region Properties
        public bool Silent
        {
            get
            {
                return m_bSilent;
            }
            set
            {
                m_bSilent = value;
            }
        }
        public string PipelineName
        {
            get
            {
                return m_pipelineName;
            }
            set
            {
                m_pipelineName = value;
            }
        }
        /// <summary>
        /// Returns the live list, so anything added through this collection changes these options.
        /// </summary>
        public ICollection<string> GroupList
        {
            get
            {
                return m_groupList;
            }
        }
        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandOptions"/> class.
        /// </summary>
        public CommandOptions()
        {
            m_bSilent     = false;
            // Stays empty unless -pipelinename is given, and this empty name is then the one
            // looked up.
            m_pipelineName = "";
            m_groupList   = new List<string>();
        }

        #endregion //Constructors

        /// <summary>
        /// Processes the command line.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <param name="resolver">The resolver.</param>
        public void ProcessCommandLine(String[] args, PipelineLib.StringResolver resolver)
        {
            for (int i=0; i<args.Length; ++i)
            {
                String s = args[i];
                // Matching is exact and case-sensitive, and an unknown argument is skipped on its
                // own.
                switch( s )
                {
                  case "-pipelinename":
                    // The pre-increment takes the next argument as the value, so that argument is
                    // never examined as a flag. Each value flag must be followed by its value. For
                    // example, "-group A -group B" yields GroupList {A, B}, while a repeated
                    // -pipelinename keeps the last name.
                    s = args[++i];
                    PipelineName = s;
                    break;
                  case "-group":
                    s = args[++i];
                    GroupList.Add(s);
                    break;
                  case "-alias":
                    resolver.AddRawAlias(args[++i]);
                    break;
                  case "-silent":
                    Silent = true;
                    break;
                  default:
                    // ignore for now
                    break;
                }
            }
        }
    }
}
