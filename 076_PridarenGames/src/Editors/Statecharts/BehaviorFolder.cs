/*
 * Wraps a behaviorFolderType DOM node as a named folder that holds behaviors and nested folders.
 * The create methods only build a child interface under this node. Callers then add the child to
 * Behaviors or Folders themselves, as BehaviorLister.DoCommand does.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors.Statecharts
{
    public class BehaviorFolder : DomObjectInterface, IBehaviorFolder, INameable
    {
        
        [DomComplexType("behaviorFolderType", "gap")]
	    public static DomComplexType Type = null;
	
        [DomMetaElement("behavior", "behaviorFolderType", "gap")]
	    public static DomMetaElement BehaviorElement = null;
	
        [DomMetaElement("folder", "behaviorFolderType", "gap")]
        public static DomMetaElement FolderElement = null;

        /// <summary>
        /// Attaches only to nodes whose type is behaviorFolderType or is assignable to it.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        #region IBehaviorFolder Members

        public string Name
        {
            get
            {
                // The name is stored in an untyped attribute, so a missing or non-string value
                // reads back as null.
                return InternalObject.GetAttribute("name") as string;
            }
            set
            {
                InternalObject.SetAttribute("name", value);
            }
        }

        public IList<IBehavior> Behaviors
        {
            get { return GetChildren<IBehavior>(BehaviorElement); }
        }

        public IList<IBehaviorFolder> Folders
        {
            get { return GetChildren<IBehaviorFolder>(FolderElement); }
        }

        public IBehavior CreateBehavior()
        {
            return InternalObject.CreateChild(BehaviorElement).CreateInterface<IBehavior>();
        }

        public IBehaviorFolder CreateFolder()
        {
            return InternalObject.CreateChild(FolderElement).CreateInterface<IBehaviorFolder>();
        }
        #endregion
        #region IHierarchical Members

        /// <summary>
        /// Subfolders come before behaviors in the hierarchy order.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Pridaren.Dom.DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            children.AddRange(InternalObject.GetChildren(FolderElement));
            children.AddRange(InternalObject.GetChildren(BehaviorElement));
            return children;
        }
        #endregion
     }
}
