using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using Sce.Atf;

namespace Pridaren.Dom
{
    /// <summary>
    /// This class represents a unified reference to a DomObject; that is, it points to a DomObject
    /// that may belong to a different collection than the one in which the DomUri itself is stored.
    /// The uri can be relative/absolute/null. 
    /// The class also keeps a resolved pointer to the DomObject that the uri aliases.</summary>
    [TypeConverter(typeof(DomUriTypeConverter))]
    public class DomUri
    {
        /// <summary>
        /// Constructor which initializes a DomUri to a URI string
        /// </summary>
        /// <param name="uri">The URI string to point to</param>
        public DomUri(string uri)
        {
            // TryCreate accepts relative and absolute forms alike, so only strings that form
            // neither kind of Uri are rejected here.
            if (!System.Uri.TryCreate(uri, UriKind.RelativeOrAbsolute, out m_uri))
            {
                throw new ArgumentException("uri is not valid");
            }
        }

        /// <summary>
        /// Constructor which initializes a DomUri to point to a specific DomObject
        /// </summary>
        /// <param name="domObject">The DomObject to point to</param>
        public DomUri(DomObject domObject)
        {
            if (domObject == null)
                throw new ArgumentNullException("domObject");

            // A new DomUri has no parent yet, so SetDomObject records the target and marks it
            // resolved without adding a back-reference.
            SetDomObject(domObject);
        }

        /// <summary>
        /// Gets the internal URI. If it's not set, generates the URI to point to the DomObject that
        /// this DomUri references</summary>
        public Uri InternalUri
        {
            get
            {
                // While a target object is held, the URI is always regenerated from its current id
                // and collection, so renames and moves show up without touching m_uri.
                if (m_object != null && m_object.Collection != null)
                {
                    Uri u;
                    // The root object is addressed by its collection's Uri alone, with no
                    // fragment.
                    if (m_object == m_object.Collection.RootDomObject)
                    {
                        System.Uri.TryCreate(m_object.Collection.Uri.OriginalString, UriKind.RelativeOrAbsolute, out u);
                    }
                    else
                    {
                        DomMetaAttribute idAttribute = m_object.Type.IdAttribute;
                        if (idAttribute == null)
                        {
                            throw new InvalidOperationException("Invalid DomObject Id");
                        }

                        string id = m_object.Id;
                        if (string.IsNullOrEmpty(id))
                        {
                            throw new InvalidOperationException("Invalid DomObject Id");
                        }

                        // In XPath mode the fragment becomes a full element path such as
                        // "#//a/b[@id='x']" instead of the bare id.
                        if (s_persistAsXPath)
                        {
                            id = '#' + GenXPath(m_object);
                        }
                        else
                        {
                            id = '#' + id;
                        }

                        // The collection's absolute URI is prefixed only when the reference
                        // crosses collections or has no parent; same-collection references stay as
                        // a bare "#id".
                        if (Parent == null || Parent.Collection != m_object.Collection)
                        {
                            id = m_object.Collection.Uri.AbsoluteUri + id;
                        }

                        System.Uri.TryCreate(id, UriKind.RelativeOrAbsolute, out u);
                    }

                    return u;
                }

                return m_uri;
            }
        }

        /// <summary>
        /// Gets the resolved DomObect that the DomUri points to</summary>
        public DomObject ResolvedObject
        {
            get { return m_object; }
        }

        /// <summary>
        /// Gets the containing DomObject that the DomUri is directly referenced inside</summary>
        public DomObject Parent
        {
            get { return m_parent; }
        }

        /// <summary>
        /// Gets the DomMetaAttribute that contains this DomUri</summary>
        public DomMetaAttribute MetaAttribute
        {
            get { return m_uriMeta; }
        }

        /// <summary>
        /// Gets whether the DomUri is resolved. Note that it is possible for the DomUri to be 
        /// resolved but its ResolvedObject to be null</summary>
        public bool Resolved
        {
            get { return m_resolved; }
        }

        /// <summary>
        /// Gets whether the DomUri is pointing to an object that is in a different
        /// Collection than the one that it is in</summary>
        public bool IsResolvedExternal
        {
            get
            {
                return m_object != null &&
                    m_parent != null &&
                    m_parent.Collection != m_object.Collection;
            }
        }

        /// <summary>
        /// Resolves the DomUri by asking DomUriResolver objects to resolve the DomUri to point 
        /// to a DomObject</summary>
        /// <returns>The resolved DomObject or null if the DomUri cannot resolve it</returns>
        /// <exception cref="InvalidOperationException">Thrown if the DomUri is not parented to a UriSetting attribute</exception>
        public DomObject Resolve()
        {
            if (m_object == null)
            {
                // The shared default value is never resolved, so it never gains a parent or
                // back-references.
                if (this == DomSimpleType.DefaultUri)
                    return null;

                if (m_parent == null)
                {
                    throw new InvalidOperationException("DomUri is not parented");
                }

                // Resolve(this) may return null; SetDomObject still marks the DomUri resolved,
                // which is why Resolved can be true while ResolvedObject is null.
                SetDomObject(Resolve(this));
            }

            return m_object;
        }

        /// <summary>
        /// Unresolves a URI that is pointing to a DomObject so that it is pointing to 
        /// the same location as a string</summary>
        public void Unresolve()
        {
            if (m_object != null)
            {
                // Before the target is dropped, its generated URI is captured into m_uri so the
                // string form survives. It is made absolute so it stays valid outside this
                // collection.
                if (m_uri == null)
                {
                    Uri u = InternalUri;
                    if (!u.IsAbsoluteUri)
                        u = AbsoluteUriFromRelative();

                    m_uri = u;
                }
                // The back-reference is removed before m_object is cleared; in the other order the
                // target would keep a stale reference.
                m_object.RemoveReference(this);
                m_object = null;
            }
            m_resolved = false;
        }

        /// <summary>
        /// Gets an absolute Uri constructed from a relative Uri</summary>
        /// <returns>The absolute Uri</returns>
        public Uri AbsoluteUriFromRelative()
        {
            Uri uri = InternalUri;
            string originalString = uri.OriginalString;
            string fragment = "";

            // remove fragment portion of the Uri first
            int ind = originalString.IndexOf('#');
            // The fragment is split off so the path tests below see only the path, and it is
            // appended again at the end.
            if (ind != -1)
            {
                fragment = originalString.Substring(ind);
                originalString = originalString.Substring(0, ind);
            }

            // The relative Uri may actually be a relative directory/filename reference; in that case, 
            // a fictitious Uri would have been be constructed to contain it. However, this could also 
            // be a real Uri, so we first test if it is a file and then make it into an absolute
            // file path if it is.
            if (!uri.IsAbsoluteUri && originalString.Length > 0
                && originalString.IndexOfAny(Path.GetInvalidPathChars()) == -1)
            {
                // watch for 'a.b' which may be a file or a uri like 'animation.001'. if there is
                //  no directory separator and there is a '.' extension then we'll say it's a file.
                if (Path.HasExtension(originalString)
                    || originalString.IndexOf(Path.DirectorySeparatorChar) != -1
                    || originalString.IndexOf(Path.AltDirectorySeparatorChar) != -1)
                {
                    // Relative file paths are resolved against the parent collection's folder, so
                    // this branch needs a parented DomUri. For example "tex/a.png" inside
                    // C:\d\x.xml gives "file:C:\d\tex\a.png".
                    string dir = Path.GetDirectoryName(Parent.Collection.Uri.LocalPath);
                    // get the full path of the relative name
                    originalString = Path.Combine(dir, originalString);

                    // make sure any . or .. are simplified in the combined path.
                    originalString = PathUtil.SimplifyPath(originalString);
                    // get the absolute uri from the full path
                    originalString = Path.GetFullPath(originalString);
                    uri = new Uri("file:" + originalString + fragment);
                }
            }

            return uri;
        }

        /// <summary>
        /// Gets or sets the resolved path of the relative URI (if applicable).
        /// Can return string.Empty if not applicable</summary>        
        public string LocalPath
        {
            get
            {
                string result = string.Empty;
                Uri uri = InternalUri;
                if (!uri.IsAbsoluteUri)
                {
                    uri = AbsoluteUriFromRelative();
                }

                // Empty for anything that is not a file URI, including relative strings left as
                // they were.
                if (uri.IsAbsoluteUri && uri.IsFile)
                {
                    result = uri.LocalPath;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the fragment in the Uri (if applicable)</summary>
        public string Fragment
        {
            get
            {
                string fragment = InternalUri.OriginalString;

                // A relative Uri gives no Fragment, so the raw string is returned unless the
                // absolute form can be built.
                if (InternalUri.IsAbsoluteUri)
                {
                    fragment = InternalUri.Fragment;
                }
                else
                {
                    Uri absoluteUri = AbsoluteUriFromRelative();
                    if (absoluteUri.IsAbsoluteUri)
                    {
                        fragment = absoluteUri.Fragment;
                    }
                }

                return fragment;
            }
        }

        /// <summary>
        /// Gets the string representation of the internal URI as a string</summary>
        /// <returns>String representation of the internal URI</returns>
        public override string ToString()
        {
            Uri uri = InternalUri;
            if (uri == null)
            {
                return string.Empty;
            }

            string str = Uri.UnescapeDataString(uri.ToString());
            // A single-slash fragment "#/" is widened to "#//" only on absolute URIs that do not
            // already contain "#//".
            if (s_persistAsXPath && uri.IsAbsoluteUri)
            {
                // only make it a full XPath when the URI includes a document name
                // note that even if the doc name is released in the future, it will 
                // be persisted with the expanded XPath
                if (!str.Contains("#//"))
                {
                    str = str.Replace("#/", "#//");
                }
            }

            return str;
        }

        /// <summary>
        /// Copies an existing DomUri. It is not parented to any DomObject</summary>
        /// <returns>A copy of this DomUri</returns>
        public DomUri Clone()
        {
            // An unresolved copy goes through the string form; a resolved copy points at the same
            // object. Neither copy has a parent.
            if (m_object == null)
            {
                return new DomUri(ToString());
            }
            else
            {
                return new DomUri(m_object);
            }
        }

        /// <summary>
        /// Gets or sets whether to persist DomUris as XPaths.
        /// Note: this should always be false when persisting out a non-schema driven doc. This
        /// should only be set to true if you are sure that this document does not contain
        /// references to non-schema driven docs.</summary>
        public static bool PersistAsXPath
        {
            get { return s_persistAsXPath; }
            set { s_persistAsXPath = value; }
        }

        /// <summary>
        /// Registers a DomUriResolver. Resolution of DomUris is done via a chain of
        /// resolvers, and the default instances to be used are registered at startup.
        /// An application may optionally add its own resolvers.</summary>
        /// <param name="resolver">The DomUriResolver</param>
        public static void RegisterResolver(DomUriResolver resolver)
        {
            // Resolvers run in registration order and the first non-null result wins, so the
            // built-in XML resolver always runs before any added later.
            s_resolvers.Add(resolver);
        }

        /// <summary>
        /// Resolves the given DomUri to a DomObject</summary>
        /// <param name="uri">The URI to use to locate the DomObject</param>
        /// <returns>The resolved DomObject or null if the DomUri cannot be resolved</returns>
        private static DomObject Resolve(DomUri uri)
        {
            DomObject result = null;
            foreach (var resolver in s_resolvers)
            {
                result = resolver.Resolve(uri);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets an enumeration of the DomUri resolvers for this project</summary>
        public static IEnumerable<DomUriResolver> Resolvers
        {
            get { return s_resolvers; }
        }

        /// <summary>
        /// The back-reference on the target follows the parent: parenting adds it and unparenting
        /// (null) removes it, so only parented DomUris appear in the target's reference list.
        /// </summary>
        internal void SetParent(DomObject parent, DomMetaAttribute uriMeta)
        {
            m_parent = parent;
            m_uriMeta = uriMeta;
            if (m_object != null)
            {
                if (m_parent == null)
                {
                    m_object.RemoveReference(this);
                }
                else
                {
                    m_object.AddReference(this);
                }
            }
        }

        private void SetDomObject(DomObject domObject)
        {
            // The old target loses its back-reference before the new target is assigned.
            if (m_parent != null && m_object != null)
            {
                m_object.RemoveReference(this);
            }

            m_object = domObject;
            m_resolved = true;

            if (m_parent != null && m_object != null)
            {
                m_object.AddReference(this);
            }
        }

        private string GenXPath(DomObject domObject)
        {
            string builtXPath = "";

            // walk up to the root
            for (; domObject != null; domObject = domObject.Parent)
            {
                string meta = "";

                DomMetaAttribute idDMA = domObject.Type.IdAttribute;
                string id = domObject.Id;
                // The root element gets no id predicate; other elements get one only when their id
                // is non-null.
                if (id != null && domObject.Parent != null)
                {
                    meta = "[@" + idDMA.Name + "='" + id + "']";
                }

                builtXPath = "/" + domObject.MetaElement.Name + meta + builtXPath;
            }

            // The extra leading slash makes the result start with "//", matching the "#//" form
            // ToString writes.
            builtXPath = "/" + builtXPath;

            return builtXPath;
        }

        static DomUri()
        {
            s_resolvers = new List<DomUriResolver>();
            // The XML resolver is registered first, so it always comes first in the chain.
            RegisterResolver(new DomXmlResolver());
        }

        private Uri m_uri;
        private DomObject m_object;
        private DomObject m_parent;
        private DomMetaAttribute m_uriMeta;
        private bool m_resolved;

        private static bool s_persistAsXPath;
        private static List<DomUriResolver> s_resolvers;
    }
}
