/*
 * Resolves a DomUri to a DomObject in two stages: it picks the collection the uri points into,
 * then looks up the fragment inside it. A uri whose path differs from the parent's collection is
 * external. For these the repository is tried with the path, then with DomPersister.Resolve's
 * result, then with the resource-root link. Failing all three, the file is read and added to the
 * repository. The fragment then selects the root object, an XPath match or an object found by id.
 */
using System;
using System.Xml.XPath;

namespace Pridaren.Dom
{
    /// <summary>XML-based DOM URI resolver</summary>
    public class DomXmlResolver : DomUriResolver
    {
        /// <summary>
        /// Resolves a DomUri to a DomObject</summary>
        /// <param name="domUri">The DomUri to resolve</param>
        /// <returns>The resolved DomObject or null</returns>
        public override DomObject Resolve(DomUri domUri)
        {
            // Returning null still leaves the DomUri marked resolved, because DomUri.Resolve
            // passes the result to SetDomObject either way.
            if (string.IsNullOrEmpty(domUri.InternalUri.OriginalString))
            {
                return null;
            }

            // The parent's collection is the base against which relative paths and plain fragments
            // are measured.
            DomObject domObject = domUri.Parent;
            if (domObject == null)
            {
                return null;
            }

            DomCollection collection = domObject.Collection;
            if (collection == null)
            {
                return null;
            }

            // LocalPath is empty unless the uri, made absolute against the parent collection's
            // file, is a file uri. So "#box" stays in the parent's own collection.
            string path = domUri.LocalPath;
            bool updateRef = false;

            if (path != string.Empty && IsExternal(domUri, collection))
            {
                DomRepository repository = collection.Repository;
                if (repository == null)
                {
                    return null;
                }

                var uri = new Uri(path);
                collection = repository[uri];

                // Try ContentMapper if the path is not found in the repository as is
                if (collection == null)
                {
                    // Only this resolved uri can lead to reading the file from disk below.
                    Uri resolvedUri = DomPersister.Resolve(null, path);
                    if (resolvedUri != null)
                    {
                        collection = repository[resolvedUri];
                    }
                    // a file under the resource root is in the repository under its resource-root link (GameEditor renames it once added)
                    if (collection == null && XmlResourceResolver.ResourceRoot != null && System.IO.Path.GetFullPath(path).StartsWith(XmlResourceResolver.ResourceRoot, StringComparison.OrdinalIgnoreCase))
                        collection = repository[XmlResourceResolver.MakeUriFromPath(path).InternalUri];

                    if (collection == null && resolvedUri != null)
                    {
                        collection = repository.ReadCollection(resolvedUri);
                        if (collection != null)
                        {
                            // A collection loaded here was not found under the stored path. If its
                            // local path differs, the reference is rewritten once it resolves.
                            repository.Add(collection);
                            // see if the format of the persisted URI changed
                            updateRef = path != collection.Uri.LocalPath;
                        }
                    }
                }
            }

            DomObject result = null;

            if (collection != null)
            {
                // For example "#%7Cbox" unescapes to "|box" and the '|' is trimmed, leaving "box".
                string fragment = domUri.Fragment.TrimStart('#');
                // the | character isn't valid. variations are used for filename hashing to avoid name collisions.
                fragment = Uri.UnescapeDataString(fragment);
                fragment = fragment.TrimStart(s_trimChars);
                if (fragment == string.Empty)
                {
                    // An empty fragment means the collection as a whole, i.e. its root object.
                    result = collection.RootDomObject;
                }
                else if (fragment.StartsWith("/"))
                {
                    result = ResolveXpath(collection, fragment);
                }
                else
                {
                    result = collection.FindId(fragment);
                }

                if (result != null)
                {
                    if (updateRef)
                    {
                        // The new DomUri builds its string from the object's collection and id. It
                        // replaces the uri being resolved in the parent's attribute.
                        domUri.Parent.SetAttribute(domUri.MetaAttribute, new DomUri(result));
                    }
                }
            }

            return result;
        }

        private DomObject ResolveXpath(DomCollection collection, string fragment)
        {
            DomObject result = null;

            // The navigator's top node is the root object itself, so "//root/child[@id='a']"
            // becomes "/child[@id='a']" before selection.
            fragment = fragment.Replace("//" + collection.RootDomObject.MetaElement.Name, "");

            XPathNavigator rootNav = collection.RootDomObject.CreateNavigator();
            if (rootNav != null)
            {
                var nav = rootNav.SelectSingleNode(fragment) as DomXPathNavigator;
                if (nav != null)
                {
                    result = nav.InternalObject;
                }
            }

            return result;
        }

        private static bool IsExternal(DomUri domUri, DomCollection collection)
        {            
            return System.Uri.Compare(domUri.InternalUri, collection.Uri,
                UriComponents.Path, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0;
        }

        private static char[] s_trimChars = { '|' };
    }
}
