/*
 * Wraps a DOM object of the prefab folder type, exposing its name attribute and its prefab and
 * folder child elements as typed lists, and, through the IHierarchical interface, those same
 * children as raw DOM objects, so folders can nest inside folders.
 */
namespace SceneInterfaces
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Games.Editors;

    /// <summary>
    /// GetChildren is implemented explicitly, so callers reach it only through an IHierarchical
    /// reference, not through a PrefabFolder variable.
    /// </summary>
    public class PrefabFolder : DomObjectInterface, IPrefabFolder, IHierarchical
    {
        /// <summary>
        /// Definition of a PrefabFolder object type
        /// </summary>
        [DomComplexType("prefabFolderType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("name", "prefabFolderType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        [DomMetaElement("prefab", "prefabFolderType", "gap")]
        internal static DomMetaElement PrefabElement;

        [DomMetaElement("folder", "prefabFolderType", "gap")]
        internal static DomMetaElement FolderElement;

        /// <summary>
        /// Name attribute
        /// </summary>
        public string Name
        {
            get
            {
                // The as cast gives null instead of throwing when the stored value is not a
                // string.
                return this.InternalObject.GetAttribute(NameAttribute) as string;
            }
            
            set
            {
                this.InternalObject.SetAttribute(NameAttribute, value);
            }
        }

        /// <summary>
        /// Prefabs
        /// </summary>
        public IList<IPrefab> Prefabs
        {
            get
            {
                return this.GetChildren<IPrefab>(PrefabElement);
            }
        }

        /// <summary>
        /// Prefab folders
        /// </summary>
        public IList<IPrefabFolder> Folders
        {
            get
            {
                return this.GetChildren<IPrefabFolder>(FolderElement);
            }
        }


        #region IHierarchical Members

        /// <summary>
        /// Recursive get children
        /// </summary>
        /// <returns>Children</returns>
        IEnumerable<DomObject> IHierarchical.GetChildren()
        {
            // A fresh list is built on each call, holding direct prefab children first and then
            // subfolders, so callers may change the list without changing the document.
            List<DomObject> children = new List<DomObject>();
            children.AddRange(this.InternalObject.GetChildren(PrefabElement));
            children.AddRange(this.InternalObject.GetChildren(FolderElement));
            
            return children;
        }
        #endregion
    }
}
