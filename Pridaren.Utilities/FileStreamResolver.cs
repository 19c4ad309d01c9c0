using System;
using System.IO;
using System.Xml;

namespace Pridaren.Utilities
{
    /// <summary>
    /// Resolves names (a schema and the schemas it includes) to files in one folder: a relative
    /// name is taken from the folder, and GetEntity opens the file for reading.
    /// </summary>
    public class FileStreamResolver : XmlResolver
    {
        public FileStreamResolver(string folder)
        {
            m_folder = Path.GetFullPath(folder);
        }

        public override System.Net.ICredentials Credentials { set { } }

        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            if (Uri.IsWellFormedUriString(relativeUri, UriKind.Absolute))
                return new Uri(relativeUri);
            string folder = baseUri != null && baseUri.IsFile ? Path.GetDirectoryName(baseUri.LocalPath) : m_folder;
            return new Uri(Path.GetFullPath(Path.Combine(folder, relativeUri)));
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            return new FileStream(absoluteUri.LocalPath, FileMode.Open, FileAccess.Read);
        }

        private readonly string m_folder;
    }
}
