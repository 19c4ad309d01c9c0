/*
 * Holds a source file path and a resource list that subclasses fill in Analyse; callers read both
 * through Name and Resources.
 */
using System.Collections.Generic;

namespace AssetPackager
{
    public abstract class AbstractResourceLister
    {
        protected string m_SourcePath;
        protected List<string> m_ResourceList;

        public abstract void Analyse();

        public AbstractResourceLister(string fileName)
        {
            m_SourcePath = fileName;
            // Starts empty, so Resources is an empty list rather than null before Analyse runs.
            m_ResourceList = new List<string>();
        }

        public string Name
        {
            get { return m_SourcePath; }
        }

        public List<string> Resources
        {
            get { return m_ResourceList; }
        }
    
    }
}
