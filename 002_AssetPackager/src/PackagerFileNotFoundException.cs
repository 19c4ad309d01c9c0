/*
 * Exception naming a file the packager could not find; the message is built from the stored name
 * on each read.
 */
using System;

namespace AssetPackager
{
    public class PackagerFileNotFoundException : Exception
    {
        private string m_fileName;
        public PackagerFileNotFoundException(string fileName)
        {
            m_fileName = fileName;
        }

        public override string Message
        {
            get { return string.Format("Could not find file {0}", m_fileName); }
        }
    }
}
