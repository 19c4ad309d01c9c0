using System;
using System.IO;
using System.Xml;
using Sce.Atf;

namespace Pridaren.Dom
{
    /// <summary>
    /// Abstract class for Uri resolution of file scheme Uris</summary>
    public abstract class DomFilePersister : DomPersister
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="extensions">File extensions to support</param>
        public DomFilePersister(params string[] extensions)
            : this(DefaultXmlResolver, extensions)
        {
            // Repeats the assignment already done by the chained constructor.
            m_extensions = extensions;
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="xmlResolver">Xml resolver</param>
        /// <param name="extensions">File extensions to support</param>
        public DomFilePersister(XmlResolver xmlResolver, params string[] extensions)
        {
            m_xmlResolver = xmlResolver;
            m_extensions = extensions;
        }

        /// <summary>
        /// Gets or sets the XmlResolver that this FileResolver uses to handle file:// scheme URIs</summary>
        public XmlResolver XmlResolver
        {
            get { return m_xmlResolver; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("XmlResolver");
                m_xmlResolver = value;
            }
        }

        /// <summary>
        /// Gets or sets the XmlResolver that FileResolver uses by default to handle file:// scheme URIs. Is a FindFileResolver by default.</summary>
        public static XmlResolver DefaultXmlResolver
        {
            get { return s_defaultXmlResolver; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("DefaultXmlResolver");
                s_defaultXmlResolver = value;
            }
        }

        /// <summary>
        /// Gets or sets list of extensions to support</summary>
        public string[] Extensions
        {
            get { return m_extensions; }
            set { m_extensions = value; }
        }

        /// <summary>
        /// Resolve a relative Uri in terms of an absolute base Uri; returns null if can't</summary>
        /// <param name="baseUri">Base absolute Uri</param>
        /// <param name="relativeUri">Relative Uri</param>
        /// <returns>Complete, absolute Uri (combined base Uri and relative Uri), or null if relativeUri has an invalid extension so not supported here or if the resolved Uri is not a file URI</returns>
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            if (HasValidExtension(relativeUri))
            {
                // Throws a NullReferenceException if the resolver returns null.
                Uri resolvedUri = m_xmlResolver.ResolveUri(baseUri, relativeUri);
                // Only file-scheme results are accepted; other schemes make this persister decline
                // with null.
                if (resolvedUri.Scheme == Uri.UriSchemeFile)
                    return resolvedUri;
            }
            return null;
        }

        /// <summary>
        /// Returns a file stream to the Uri; only called by Read</summary>
        /// <param name="uri">resolved URI</param>
        /// <returns>Stream connected to the given URI, or null if not supported or unavailable</returns>
        public override Stream GetReadStream(Uri uri)
        {
            // Null when the resolver's entity is not a Stream.
            return m_xmlResolver.GetEntity(uri, string.Empty, typeof(Stream)) as Stream;
        }

        /// <summary>
        /// Gets a file stream for writing to the Uri</summary>
        /// <param name="uri">resolved URI</param>
        /// <returns>Writable stream based on the URI</returns>
        public override Stream GetWriteStream(Uri uri)
        {
            // FileMode.Create truncates an existing file or creates a new one.
            return new FileStream(uri.LocalPath, FileMode.Create, FileAccess.Write);
        }

        private bool HasValidExtension(string path)
        {
            foreach (string extension in m_extensions)
            {
                // "model.DAE" matches extension "dae", since the check ignores case and requires
                // the leading dot.
                if (path.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        private XmlResolver m_xmlResolver;
        private string[] m_extensions;

        /// <summary>
        /// Shared by every persister built without an explicit resolver, including those built
        /// before a later change to DefaultXmlResolver.
        /// </summary>
        private static XmlResolver s_defaultXmlResolver = new FindFileResolver();
    }
}
