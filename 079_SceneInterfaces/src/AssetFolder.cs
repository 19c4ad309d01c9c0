/*
 * Wraps an assetFolderType DOM object as a tree of assets and nested folders. CreateAsset and
 * CreateFolder add a new DOM child under the matching element and return it through the
 * corresponding interface. Assets and Folders list the existing children of each element as
 * interfaces, while GetChildren reports the raw DOM children.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using IAsset = Pridaren.Dom.Editors.IAsset;
using IAssetFolder = Pridaren.Dom.Editors.IAssetFolder;
using Pridaren.Games.Editors;

namespace SceneInterfaces
{
    public class AssetFolder : DomObjectInterface, IAssetFolder
{
        [DomComplexType("assetFolderType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("name", "assetFolderType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        [DomMetaElement("asset", "assetFolderType", "gap")]
        internal static DomMetaElement AssetElement;

        [DomMetaElement("folder", "assetFolderType", "gap")]
        internal static DomMetaElement FolderElement;

        /// <summary>
        /// Accepts assetFolderType objects and any type assignable to it.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        public string Name
        {
            get { return InternalObject.GetAttribute(NameAttribute) as string; }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }
        public IAsset CreateAsset()
        {
            // The new child is appended under the asset element, so it appears in Assets and
            // GetChildren as soon as it is created.
            DomObject domObject = InternalObject.CreateChild(AssetElement);
            return domObject.CreateInterface<IAsset>();
        }
        public IList<IAsset> Assets
        {
            get
            {
                // Only children under the asset element are listed here; nested folders are
                // reached through Folders.
                return GetChildren<Pridaren.Dom.Editors.IAsset>(AssetElement);
            }
        }
        public IAssetFolder CreateFolder()
        {
            DomObject domObject = InternalObject.CreateChild(FolderElement);
            return domObject.CreateInterface<IAssetFolder>();
        }
        public IList<IAssetFolder> Folders
        {
            get
            {
                return GetChildren<Pridaren.Dom.Editors.IAssetFolder>(FolderElement);
            }
        }

        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            // Assets come first, then folders, whatever order they have in the document.
            children.AddRange(InternalObject.GetChildren(AssetElement));
            children.AddRange(InternalObject.GetChildren(FolderElement));
            return children;
        }
    }
}
