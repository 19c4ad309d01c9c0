namespace SceneInterfaces
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Games.Editors;

    /// <summary>
    /// Reusable prefab: holds nested sub prefabs plus object reference children, and makes
    /// instances that point back at it.
    /// </summary>
    public class Prefab : DomObjectInterface, IPrefab, IConstructible
    {
        /// <summary>
        /// Definition of a Prefab object type (memberObject)
        /// </summary>
        [DomComplexType("prefabType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("subPrefab", "prefabType", "gap")]
        internal static DomMetaElement SubPrefabElement;

        [DomMetaAttribute("name", "prefabType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        /// <summary>
        /// Name attribute
        /// </summary>
        public string Name
        {
            get
            {
                return this.InternalObject.GetAttribute(NameAttribute) as string;
            }

            set
            {
                this.InternalObject.SetAttribute(NameAttribute, value);
            }
        }

        /// <summary>
        /// Sub Prefab childs
        /// </summary>
        public IList<IPrefab> Children
        {
            get
            {
                return this.GetChildren<IPrefab>(SubPrefabElement);
            }
        }

        IList<IPrefab> IPrefab.SubPrefabs
        {
            get { return Children; }
        }

        /// <summary>
        /// Create a new prefab instance
        /// </summary>
        /// <returns>A new prefab instance of this prefab</returns>
        public IPrefabInstance CreateInstance()
        {
            // Create instance with object reference overrides of "this"
            DomObject instanceObj = new DomObject(PrefabInstance.Type);
            // Construct runs before the interface is used, so the instance's required children
            // exist before Name and Prefab are set.
            instanceObj.Construct();
            PrefabInstance instance = instanceObj.CreateInterface<PrefabInstance>();
            instance.Name = this.Name;
            // Assigning Prefab creates the override child on the instance if it does not exist
            // yet.
            instance.Prefab = this;

            return instance;
        }

        #region IHierarchical Members

        /// <summary>
        /// Recursive get children
        /// </summary>
        /// <returns>Children</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();

            // Get prefab children
            children.AddRange(this.InternalObject.GetChildren(SubPrefabElement));

            // Get objectRefs
            children.AddRange(this.GetObjectRefs());

            return children;
        }
        #endregion

        #region IConstructible Members

        /// <summary>
        /// Construct new
        /// </summary>
        public void Construct()
        {
            // Object reference elements are skipped; only required single-occurrence children (min
            // and max of 1) are forced into existence.
            foreach (DomMetaElement element in this.InternalObject.Type.Children)
            {
                if (ObjectRef.Type.IsAssignableFrom(element.Type))
                {
                    continue;
                }

                if (element.MinOccurs == 1 && element.MaxOccurs == 1)
                {
                    // Force creation
                    this.InternalObject.GetOrCreateChild(element);
                }
            }
        }

        #endregion

        /// <summary>
        /// Get a list of children of this node which are IDomObjectReference's since the game
        /// does not treat this children as ordinary ObjRef childs
        /// </summary>
        /// <returns>List of children</returns>
        private List<DomObject> GetObjectRefs()
        {
            List<DomObject> list = new List<DomObject>();
            IList<DomObject> children;
            foreach (DomMetaElement element in this.InternalObject.Type.Children)
            {
                // Only elements whose type derives from ObjectRef are scanned, and a child is kept
                // only if it yields an IDomObjectReference interface.
                if (ObjectRef.Type.IsAssignableFrom(element.Type))
                {
                    children = this.InternalObject.GetChildren(element);
                    foreach (DomObject child in children)
                    {
                        IDomObjectReference objRef = child.CreateInterface<IDomObjectReference>();
                        if (objRef != null)
                        {
                            list.Add(child);
                        }
                    }
                }
            }

            return list;
        }
    }
}
