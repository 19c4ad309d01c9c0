using System;
using System.Collections.Generic;
using System.IO;
using Sce.Atf;

namespace Pridaren.Dom
{
    /// <summary>
    /// DomPersister abstract base class.</summary>
    /// <remarks>
    /// Derived class implements the IO that transforms between a DomNode tree, and some arbitrary
    /// content (usually text) located at a particular URI. This includes resolving URIs, and getting streams.</remarks>
    public abstract class DomPersister
    {
        /// <summary>
        /// Resolve a relative Uri in terms of an absolute base Uri; returns null if can't</summary>
        /// <param name="baseUri">Base absolute Uri</param>
        /// <param name="relativeUri">Relative Uri</param>
        /// <returns>Complete, absolute Uri (combined base Uri and relative Uri), or null if relativeUri has an invalid extension so not supported here or if the resolved Uri is not a file URI</returns>
        public abstract Uri ResolveUri(Uri baseUri, string relativeUri);

        /// <summary>
        /// Returns the active Uri</summary>
        public Uri ActiveUri
        {
            get { return m_activeUri; }
        }

        /// <summary>
        /// Reads a model from stream</summary>
        /// <param name="stream">Stream containing model data</param>
        /// <returns>Root DomObject of the model or null if unsuccessful read or stream is null. The root DomObject may be a subclass like Model, Shader, etc.</returns>
        public abstract DomObject Read(Stream stream);

        /// <summary>
        /// Writes a DomObject to given stream</summary>
        /// <param name="stream">Stream to save into</param>
        /// <param name="rootDomObject">DomObject to save; a subclass like Model, etc.</param>
        public abstract void Write(Stream stream, DomObject rootDomObject);

        /// <summary>
        /// Registers a persister globally</summary>
        /// <param name="persister">Persister</param>
        /// <remarks>This should normally be done in a static constructor. The last persister wins.</remarks>
        public static void RegisterPersister(DomPersister persister)
        {
            // Newest registration is put first, so later persisters are tried before earlier ones;
            // registering the same instance twice is ignored.
            if (!s_persisters.Contains(persister))
                s_persisters.Insert(0, persister);
        }

        /// <summary>
        /// Gets all registered persisters</summary>
        public static IEnumerable<DomPersister> Persisters
        {
            get { return s_persisters; }
        }

        /// <summary>
        /// Static method that resolves the URI, using any registered persister.</summary>
        /// <param name="baseUri">base Uri, or null</param>
        /// <param name="relativeUri">relative Uri</param>
        /// <returns>reference Uri</returns>
        public static Uri Resolve(Uri baseUri, string relativeUri)
        {
            // Order follows registration in reverse, so the most recently registered persister
            // that resolves the Uri wins.
            foreach (DomPersister persister in s_persisters)
            {
                Uri result = persister.ResolveUri(baseUri, relativeUri);
                if (result != null)
                    return result; //the last resolver wins
            }
            //well, none of the resolvers resolved it, return null
            return null;
        }

        /// <summary>
        /// Static method that writes to a resource Uri, if there is a supporter registered.</summary>
        /// <param name="uri">URI to save</param>
        /// <param name="rootDomObject">DomObject to save</param>
        /// <param name="optionalStream">Optional stream to write to</param>
        public static void Write(Uri uri, DomObject rootDomObject, Stream optionalStream)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            // The root must belong to a collection; a null root or a detached one is rejected.
            if (rootDomObject == null || rootDomObject.Collection == null)
                throw new ArgumentException("rootDomObject must be in a collection");

            Uri resolvedUri = null;
            foreach (DomPersister persister in s_persisters)
            {
                // Each persister resolves the original string on its own; the first one returning
                // non-null does the write and ends the loop.
                resolvedUri = persister.ResolveUri(null, uri.OriginalString);
                if (resolvedUri != null)
                {
                    try
                    {
                        // ActiveUri is visible only during the write and reset in finally, so a
                        // throwing write leaves it null.
                        persister.m_activeUri = resolvedUri;
                        if (optionalStream != null)
                            persister.Write(optionalStream, rootDomObject);
                        else if (resolvedUri.IsFile) // we want to write files to a temp file, and then copy it over afterwards, to prevent corrupted files
                        {
                            // Writing to a temp file first means a failure part way leaves the
                            // target file untouched; only a finished write is copied over.
                            string tempFile = Path.GetTempFileName();
                            try
                            {
                                using (FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                                    persister.Write(fileStream, rootDomObject);

                                string canonicalPath = PathUtil.GetCanonicalPath(resolvedUri);
                                // Overwrites any existing target file.
                                File.Copy(tempFile, canonicalPath, true);
                            }
                            finally
                            {
                                // The temp file is deleted whether the write or the copy succeeded
                                // or threw.
                                File.Delete(tempFile);
                            }
                        }
                        else
                        {
                            using (Stream writeStream = persister.GetWriteStream(resolvedUri))
                                persister.Write(writeStream, rootDomObject);
                        }

                        //the first persister to write wins
                        break;
                    }
                    finally
                    {
                        persister.m_activeUri = null;
                    }
                }
            }

            // Reached with null only when no persister resolved the Uri; write failures propagate
            // as exceptions.
            if (resolvedUri == null)
                throw new InvalidOperationException("No persister found");
        }

        /// <summary>
        /// Static method that reads the root DomObject from the given Uri.</summary>
        /// <param name="uri">resolved URI</param>
        /// <param name="optionalStream">optional stream</param>
        /// <returns>root DomObject or null if not found; may be a subclass like Model, etc.</returns>
        public static DomObject Read(Uri uri, Stream optionalStream)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            DomObject result = null;

            foreach (DomPersister persister in s_persisters)
            {
                // Only the first persister that resolves the Uri is tried, even if it then returns
                // null or fails.
                Uri resolvedUri = persister.ResolveUri(null, uri.OriginalString);
                if (resolvedUri != null)
                {
                    try
                    {
                        persister.m_activeUri = resolvedUri;

                        if (optionalStream != null)
                            result = persister.Read(optionalStream);
                        else
                        {
                            using (Stream stream = persister.GetReadStream(resolvedUri))
                            {
                                // A null stream from GetReadStream gives a null result rather than
                                // an error.
                                if (stream != null)
                                    result = persister.Read(stream);
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                    finally
                    {
                        persister.m_activeUri = null;
                    }
                    //the first persister to resolve the Uri wins
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Clears all persisters</summary>
        public static void ClearPersisters()
        {
            s_persisters.Clear();
        }

        /// <summary>
        /// Gets a stream to the Uri. (Only called from Read)</summary>
        /// <param name="uri">resolved URI</param>
        /// <returns>input stream connected to the given resource URI, or null if not found or not accessible</returns>
        /// <remarks>Should not do more URI resolution here</remarks>
        public abstract Stream GetReadStream(Uri uri);

        /// <summary>
        /// Gets a stream for writing to the Uri</summary>
        /// <param name="uri">resolved URI</param>
        /// <returns>Writable stream connected to the given URI</returns>
        public abstract Stream GetWriteStream(Uri uri);

        /// <summary>
        /// Constructor</summary>
        protected DomPersister()
        { }

        /// <summary>
        /// Shared by all persisters and not locked; registration and use are expected on one
        /// thread.
        /// </summary>
        private static List<DomPersister> s_persisters = new List<DomPersister>();
        private Uri m_activeUri;
    }
}
