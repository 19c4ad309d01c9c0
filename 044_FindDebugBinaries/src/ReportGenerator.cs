/*
 * Base for report writers: it holds the path list, output file name and root directory given to
 * the constructor, and leaves writing the report to each subclass's Run.
 */
using System;

namespace FindDebugBinaries
{
    public abstract class ReportGenerator
    {
        protected String[] m_FileList;
        protected String m_rootDirectory;
        protected String m_outputFileName;
        public ReportGenerator(String[] Files, String outputFileName, String rootDirectory)
        {
            m_FileList = Files;
            m_outputFileName = outputFileName;
            m_rootDirectory = rootDirectory;
        }
        public abstract void Run();
    }
}
