using System;
using System.IO;
using System.Xml;

namespace Pridaren.Dom
{
    /// <summary>
    /// Resolves Uri relative to the Resource Root directory
    /// </summary>
    public class XmlResourceResolver : XmlUrlResolver
    {
        /// <summary>
        /// Sets/Retrieves the absolute path that will be used as Resource Root
        /// </summary>
        public static string ResourceRoot
        {
            set
            {
                // Stored as a full path so the prefix comparison in MakeUriFromPath matches paths
                // that also went through GetFullPath.
                m_resourceRoot = Path.GetFullPath(value);
            }
            get
            {
                return m_resourceRoot;
            }
        }

        /// <summary>
        /// Resolves the Uri to its absolute Uri
        /// </summary>
        /// <param name="baseUri">The base Uri</param>
        /// <param name="relativeUri">The relative Uri</param>
        /// <returns>The absolute Uri</returns>
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
          Uri absoluteUri = base.ResolveUri(baseUri, relativeUri);

          // Only links whose host is resource_root are rewritten to file paths; all other links
          // pass through unchanged.
          if (absoluteUri.Host == "resource_root")
          {
            absoluteUri = new Uri(ResolvePath(absoluteUri));
          }

          return absoluteUri;
        }

        /// <summary>
        /// Resolves the specified Uri
        /// </summary>
        /// <param name="absoluteUri">The absolute Uri</param>
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
          // Rewritten here as well, because a link can reach this method without having gone
          // through ResolveUri.
          if (absoluteUri.Host == "resource_root")
          {
            absoluteUri = new Uri(ResolvePath(absoluteUri));
          }

          return base.GetEntity(absoluteUri, role, ofObjectToReturn);
        }

		/// <summary>
		/// Resolves the specified DomUri with the current ResourceRoot to its absolute path
		/// </summary>
		/// <param name="domUri">DomUri to resolve</param>
		/// <returns>Path of DomUri after resolving with ResourceRoot</returns>
		public static string ResolvePath(DomUri domUri)
		{
		  Uri uri = domUri.AbsoluteUriFromRelative();
		  return ResolvePath(uri);
		}
        
        /// <summary>
        /// Resolves the specified Uri with the current ResourceRoot to its absolute path
        /// </summary>
        /// <param name="uri">Uri to resolve</param>
        /// <returns>Path of Uri after resolving with ResourceRoot</returns>
        public static string ResolvePath(Uri uri)
        {
            string filename = uri.OriginalString;
            if (uri.IsAbsoluteUri)
            {
                filename = uri.LocalPath;
                if (uri.Host == "resource_root")
                {
                    // The link's path below the root, joined to the root with this system's
                    // separators.
                    filename = Path.Combine(m_resourceRoot, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
                }
            }
            return filename;
        }
			
		/// <summary>
		/// Create a DomUri canonicalized using the Resource Root
		/// </summary>
		/// <param name="path">The path to create the URI from</param>
		/// <returns>The DomUri relative to the Resource Root</returns>
		public static DomUri MakeUriFromPath(string path)
		{
            path = Path.GetFullPath(path);
			// A path that already names resource_root (a link's local path, \\resource_root\...,
			// which is no rooted path on every system) keeps what follows the name.
			if (path.Contains("resource_root"))
			{
				path = path.Substring(path.IndexOf("resource_root") + "resource_root".Length).Replace('\\', '/');
			}
			else if ( path.StartsWith(m_resourceRoot, StringComparison.OrdinalIgnoreCase ) )
			{
				path = path.Substring(m_resourceRoot.Length);
			}
			else
			{
				string message="Path is not under Resource Root \"" + m_resourceRoot + "\"";
                Pridaren.Utilities.OutDevice.Out( Pridaren.Utilities.MessageType.Error, message );
				// Paths outside the root cannot be written as root-relative links, so they are
				// rejected instead of being stored as absolute paths.
				throw new Pridaren.Editors.Commands.InvalidCommandException(message);
			}

			path=path.TrimStart('/','\\');
			return new DomUri(s_resourcePrefix + path);
		}

    
        /// <summary>
        /// Return true if the specified DomUri is assumed to be relative to the Resource Root
        /// </summary>
        /// <param name="uri">The Uri to check.</param>
        /// <returns>True if the Uri's host is "resource_root", false otherwise</returns>
        public static bool IsResourceRootPath(DomUri uri)
        {
          // Host is only read on an absolute URI, so relative ones are checked first.
          if (!uri.InternalUri.IsAbsoluteUri)  { return false; }
          return (uri.InternalUri.Host == "resource_root");
        }

        #region Members

        // Static Resource Root that relative filenames will be loaded from
        private static string m_resourceRoot;
        private static string s_resourcePrefix = "file://" + "resource_root" + "/";

        #endregion
    }
}
