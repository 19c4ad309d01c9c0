namespace ConfigurationManager
{
    /// <summary>
    /// One line of the manifest: a file relative to the install root and its Home.Core hash.
    /// </summary>
    public class Entry
    {
        private string m_relativePath;
        private string m_hash;

        public Entry(string relativePath, string hash)
        {
            m_relativePath = relativePath;
            m_hash = hash;
        }

        public string RelativePath
        {
            get { return m_relativePath; }
        }

        public string Hash
        {
            get { return m_hash; }
        }
    }
}
