/*
 * Wraps an assetType DOM object and exposes its name, content type and source URI attributes.
 * Setting the source URI also refreshes the content type through a ContentTypeService plugin, when
 * one is registered. Source, Collection, FilePath, Unload and GetChildren all build on resolving
 * that URI to the DOM object it points at. FilePath prefers the URI of the resolved object's
 * collection. When nothing has resolved, FilePath falls back to resolving the raw source URI as a
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Editors;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;

namespace SceneInterfaces
{
    public class Asset : DomObjectInterface, Pridaren.Dom.Editors.IAsset
    {
        /// <summary>
        /// CanAttach checks candidates against this type, so the interface accepts assetType
        /// objects and any type assignable to it.
        /// </summary>
        [DomComplexType("assetType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("name", "assetType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        [DomMetaAttribute("type", "assetType", "gap")]
        internal static DomMetaAttribute TypeAttribute;

        [DomMetaAttribute("source", "assetType", "gap")]
        internal static DomMetaAttribute UriAttribute;

        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        public string Name
        {
            // The "as" cast yields null when the attribute is unset or holds something other than
            // a string.
            get { return InternalObject.GetAttribute(NameAttribute) as string; }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }
        public string ContentType
        {
            get { return InternalObject.GetAttribute(TypeAttribute) as string; }
            set { InternalObject.SetAttribute(TypeAttribute, value); }
        }
        public virtual DomUri SourceUri
        {
            get { return InternalObject.GetAttribute(UriAttribute) as DomUri; }
            // The URI is stored first, so the content type below is derived from the new value.
            set { 
                // save the value
                InternalObject.SetAttribute(UriAttribute, value);
                // update the content type field
                ContentTypeService collada = Singleton<PluginDictionary>.Instance.TryGetPlugin<ContentTypeService>();
                // With no ContentTypeService registered, ContentType keeps whatever value it had
                // before.
                if (collada != null)
                {
                    this.ContentType = collada.GetContentType(value.InternalUri);
                }
            }
        }
        public DomObject Source
        {
            get
            {
                DomUri uri = InternalObject.GetAttribute(UriAttribute) as DomUri;
                DomObject result = null;
                // Any exception from resolving is swallowed, including the one raised when no URI
                // attribute is set. The getter then returns null, and GetChildren relies on that
                // null.
                try
                {
                    result = uri.Resolve();
                }
                catch { }
                return result;
            }
            set
            {
                // Routing through SourceUri rather than setting the attribute directly also
                // refreshes ContentType.
                this.SourceUri = new DomUri(value);
            }
        }
        /// <summary>
        /// Removes the whole collection that holds the resolved object from its repository, not
        /// just the object itself. Nothing happens when the URI has not resolved or the object has
        /// no collection.
        /// </summary>
        public void Unload()
        {
            DomUri uri = this.SourceUri;
            if (uri.ResolvedObject != null)
            {
                DomCollection collection = uri.ResolvedObject.Collection;
                if (collection != null)
                {
                    collection.Repository.Remove(collection);
                }
            }
        }
        public System.Uri FilePath
        {
            get
            {
                Uri filePath = null;
                // Uses this class's Collection property, which depends on the source URI having
                // already resolved.
                DomCollection collection = this.Collection;
                if (collection != null)
                {
                    filePath = DomPersister.Resolve(null, collection.Uri.OriginalString);
                }
                else
                {
                    DomUri sourceUri = this.SourceUri;
                    // An empty original URI string means there is no source to locate, so the
                    // result is null instead of a Uri built from an empty path.
                    if (sourceUri.InternalUri.OriginalString == string.Empty)
                    {
                        return null;
                    }

                    filePath = new Uri(XmlResourceResolver.ResolvePath(sourceUri));
                }

                return filePath;
            }
        }
        public DomCollection Collection
        {
            get
            {
                DomUri sourceUri = this.SourceUri;
                // This reads ResolvedObject rather than calling Resolve, so it returns null until
                // the URI has been resolved elsewhere, for example through Source.
                if (sourceUri.ResolvedObject != null)
                    return sourceUri.ResolvedObject.Collection;

                return null;
            }
        }
        public override IEnumerable<DomObject> GetChildren()
        {
            // The list holds at most one child, the resolved source, and is empty when resolution
            // fails.
            List<DomObject> children = new List<DomObject>();
            DomObject source = this.Source;
            if (source != null)
                children.Add(source);
            return children;
        }
    }
}
