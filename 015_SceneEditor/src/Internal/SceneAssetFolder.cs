using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace SceneEditor.Internal
{
    /// <summary>
    /// A folder object that contains asset references and child folders. Sed UI purposes only (used in asset tab node tree)
    /// </summary>    
    public class SceneAssetFolder : DomObjectInterface, IAssetFolder
    {
        [DomComplexType("sceneAssetFolderType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("name", "sceneAssetFolderType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        [DomMetaElement("asset", "sceneAssetFolderType", "gap")]
        internal static DomMetaElement AssetElement;

        [DomMetaElement("folder", "sceneAssetFolderType", "gap")]
        internal static DomMetaElement FolderElement;

        /// <summary>
        /// Only DOM objects whose type is sceneAssetFolderType or derives from it can take this
        /// wrapper.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        #region IAssetFolder Members

        /// <summary>
        /// Get/Set the name of this folder
        /// </summary>
        public string Name
        {
            // The name attribute is returned as a string. If the attribute holds no value or a
            // non-string value, this gives null.
            get { return InternalObject.GetAttribute(NameAttribute) as string; }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }


        /// <summary>
        /// Create a new asset and attach it to this folder
        /// </summary>
        public virtual IAsset CreateAsset()
        {
            // The new asset element is created as a child of this folder before being wrapped, so
            // it belongs to the folder's DOM object from the start.
            return InternalObject.CreateChild(AssetElement).CreateInterface<IAsset>();
        }


        /// <summary>
        /// Get all assets in this folder
        /// </summary>
        public IList<IAsset> Assets
        {
            get { return base.GetChildren<IAsset>(AssetElement); }
        }


        /// <summary>
        /// Create a new sub folder and attach it to this folder
        /// </summary>
        public virtual IAssetFolder CreateFolder()
        {
            // Each new sub folder gets the fixed name "Asset Folder", so siblings created this way
            // share the same name until one is renamed.
            IAssetFolder folder = InternalObject.CreateChild(FolderElement).CreateInterface<IAssetFolder>();
            folder.Name = "Asset Folder";
            return folder;
        }


        /// <summary>
        /// Get all child folders
        /// </summary>
        public IList<IAssetFolder> Folders
        {
            get { return base.GetChildren<IAssetFolder>(FolderElement); }
        }

        #endregion

        /// <summary>
        /// Assets are listed before folders, matching the order a tree view would show them. The
        /// list is rebuilt on each call.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            children.AddRange(InternalObject.GetChildren(AssetElement));
            children.AddRange(InternalObject.GetChildren(FolderElement));
            return children;
        }
    }
}
