using System.Collections.Generic;

namespace AssetPackager
{
    /// <summary>
    /// The base class that describes an in-house asset conversion pipeline
    /// for external assets e.g. DDS textures to GTF textures.
    /// </summary>
    public abstract class AssetProcessor
    {
        /// <summary>
        /// Returns the output path, or null to leave this input out of Records.
        /// </summary>
        protected abstract string ProcessAsset(string inAsset);

        protected List<Record> m_RecordList;
        protected System.Collections.Hashtable m_OptionsHash;		// Map of name-value pair options.  Used to store custom options

        /// <summary>A struct that holds the input file and the resulting outfile.</summary>
        public struct Record
        {
            string m_In;
            string m_Out;
            /// <summary>The path to the input file.</summary>
            public string In { get { return m_In; } set { m_In = value; } }
            /// <summary>The path to the resulting output file.</summary>
            public string Out { get { return m_Out; } set { m_Out = value; } }
        }

        /// <summary>
        /// Constructs an AssetProcessor.
        /// </summary>
        public AssetProcessor()
        {
            m_RecordList = new List<Record>();
            m_OptionsHash = new System.Collections.Hashtable();
        }

        /// <summary>
        /// All of the files that were processed with the AssetProcessor.
        /// </summary>
        public List<Record> Records
        {
            get { return m_RecordList; }
        }

        /// <summary>
        /// Adds an option to be used by the custom packager e.g. AddOption("toolpath", "c:/tools/ddstogtf.exe");
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddOption(string name, object value)
        {
            // Setting a name that already exists overwrites its earlier value.
            m_OptionsHash[name] = value;
        }

        /// <summary>
        /// Handles the list of incoming files to be processed with the provided tools/options.
        /// </summary>
        /// <param name="In"></param>
        public virtual void DoIt(List<string> In)
        {
            foreach (string instr in In)
            {
                string outstr = ProcessAsset(instr);
                if (outstr != null)
                {
                    Record r = new Record();
                    r.In = instr; r.Out = outstr;
                    m_RecordList.Add(r);
                }
            }
        }
    }
}
