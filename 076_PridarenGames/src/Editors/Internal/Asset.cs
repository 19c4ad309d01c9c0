namespace Pridaren.Games.Editors.Internal
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Collections;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Editors.Commands;
    using Pridaren.Editors.Plugins;

    /// <summary>
    /// Asset entry that names its source file through a DomUri; the source control operations all
    /// act on the file path resolved from that uri.
    /// </summary>
    public class Asset : DomObjectInterface, IAsset, Pridaren.Games.Editors.IAsset, ISourceControlled, IHierarchical
    {
        /// <summary>
        /// the meta complex type object that defines the given DOM type
        /// </summary>
        [DomComplexType("assetType", "gap")]
        public static DomComplexType Type;

        /// <summary>
        /// A meta element to define a tree state attribute
        /// </summary>
        [DomMetaAttribute("name", "assetType", "gap")]
        public static DomMetaAttribute NameAttribute;

        /// <summary>
        /// A meta element to define a tree state attribute
        /// </summary>
        [DomMetaAttribute("type", "assetType", "gap")]
        public static DomMetaAttribute TypeAttribute;

        /// <summary>
        /// A meta element to define a tree state attribute
        /// </summary>
        [DomMetaAttribute("source", "assetType", "gap")]
        public static DomMetaAttribute UriAttribute;

        #region IAsset Members

        protected override bool CanAttach(DomObject domObject)
        {
            // Validate the type of the object
            return Type.IsAssignableFrom(domObject.Type);
        }

        /// <summary>
        /// The friendly name of this asset.
        /// </summary>
        public string Name
        {
            // A name attribute that is not a string reads as null.
            get { return this.InternalObject.GetAttribute(NameAttribute) as string; }
            set { this.InternalObject.SetAttribute(NameAttribute, value); }
        }

        /// <summary>
        /// Gets or sets the content type with the asset
        /// </summary>
        public string ContentType
        {
            get { return this.InternalObject.GetAttribute(TypeAttribute) as string; }
            set { this.InternalObject.SetAttribute(TypeAttribute, value); }
        }


        /// <summary>
        /// Gets or sets the source uri of this asset
        /// </summary>
        public DomUri SourceUri
        {
            get { return this.InternalObject.GetAttribute(UriAttribute) as DomUri; }
            set 
            { 
                // The uri is stored before the content type lookup, so it is kept even when no
                // ContentTypeService plugin is registered.
                this.InternalObject.SetAttribute(UriAttribute, value);

                // Set the content type when we assign the source Uri. This is probably because
                // many editor operations happen before we asynchronously resolve in content type.
                ContentTypeService c = Singleton<PluginDictionary>.Instance.TryGetPlugin<ContentTypeService>();
                // Without the plugin, ContentType keeps whatever value it already had.
                if (c != null)
                {
                    ContentType = c.GetContentType(value.InternalUri);
                }
            }
        }

        /// <summary>
        /// Gets or sets the source Uri of this asset.
        /// </summary>
        public DomObject Source 
        {
            // The uri is resolved again on every read.
            get { DomUri uri = this.InternalObject.GetAttribute(UriAttribute) as DomUri; return uri.Resolve(); }
            set { this.SourceUri = new DomUri(value); }
        }

        /// <summary>
        /// Unload an asset.
        /// </summary>
        public void Unload()
        {
            // Removes the whole collection that holds the resolved source from its repository, not
            // only the source object; nothing happens while the uri is unresolved.
            DomUri sourceUri = this.SourceUri;
            if (sourceUri.ResolvedObject != null)
            {
                DomCollection collection = sourceUri.ResolvedObject.Collection;
                if (collection != null)
                {
                    collection.Repository.Remove(collection);
                }
            }
        }

        /// <summary>
        /// Gets the resolved collection of this asset.
        /// </summary>
        public Dom.DomCollection Collection
        {
            get
            {
                DomUri uri = this.SourceUri;

                // Null until the source uri has resolved to an object.
                if (uri.ResolvedObject != null)
                {
                    return uri.ResolvedObject.Collection;
                }

                return null;
            }
        }

        /// <summary>
        /// Retrieves the file path of the asset
        /// </summary>
        public Uri FilePath
        {
            get
            {
                Uri fullyQualified = null;
                
                // Get the collection location
                DomCollection collection = this.Collection;
                if (collection != null)
                {
                    // Unresolved collections will not exist on the file system
                    fullyQualified = DomPersister.Resolve(null, collection.Uri.OriginalString);
                }
                else
                {
                    // Falls back to the unresolved uri; an empty original string means there is no
                    // source file, and null is returned.
                    DomUri uri = this.SourceUri;
                    if (uri.InternalUri.OriginalString == string.Empty)
                    {
                        return null;
                    }

                    // Otherwise translate the internal uri to a fully qualified path using Dom.xml
                    fullyQualified = new Uri(XmlResourceResolver.ResolvePath(uri));
                }

                // Null when there is no resolved collection and the source uri is empty.
                return fullyQualified;
            }
        }
        #endregion

        #region  ISourceControlled Members

        public void Add(ISourceControlService service)
        {
            service.Add(this.FilePath);
        }

        public void Delete(ISourceControlService service)
        {
            service.Delete(this.FilePath);
        }

        public void CheckIn(ISourceControlService service, string description)
        {
            service.CheckIn(new Uri[] { FilePath }, description);
        }

        public void CheckOut(ISourceControlService service)
        {
            Uri uri = this.FilePath;
            // The checkout is skipped when there is no file path.
            if (uri != null)
            {
                service.CheckOut(uri);
            }
        }

        public void GetLatestVersion(ISourceControlService service)
        {
            service.GetLatestVersion(this.FilePath);
        }

        public void Revert(ISourceControlService service)
        {
            service.Revert(this.FilePath);
        }

        public SourceControlStatus GetStatus(ISourceControlService service)
        {
            Uri localPath = this.FilePath;
            if (localPath != null)
            {
                // Rebuilds the Uri from LocalPath, so the service receives the local file-system
                // form of the path.
                return service.GetStatus(new Uri(localPath.LocalPath));
            }
            else
            {
                // With no file path, a default status is returned without calling the service.
                return new SourceControlStatus();
            }
        }

        #endregion

        #region IChildrenValidate Members

        /// <summary>
        /// Gets the children of this domain object
        /// </summary>
        /// <returns>Returns a list of domain object children</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            // Holds at most one child, the resolved source object; the list is empty when the
            // source resolves to null.
            List<DomObject> result = new List<DomObject>();
            DomObject child = this.Source;
            if (child != null)
            {
                result.Add(child);
            }
            return result;
        }

        #endregion
    }
}
