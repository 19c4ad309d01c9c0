namespace SceneInterfaces
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;
    using Pridaren.Games.Editors;

    /// <summary>
    /// Placed copy of a prefab; the prefab link and its reference overrides live in a single
    /// "override" child.
    /// </summary>
    public class PrefabInstance : GameObject, IPrefabInstance, ITreeListable
    {
        /// <summary>
        /// Definition of a Prefab object type (memberObject)
        /// </summary>
        [DomComplexType("prefabInstanceType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("override", "prefabInstanceType", "gap")]
        internal static DomMetaElement OverrideElement;

        public IPrefab Prefab
        {
            get
            {
                // Stays null when no override child exists, as before Prefab has ever been set.
                IPrefab prefab = null;
                PrefabOverride prefabOvr = base.GetChild<PrefabOverride>(OverrideElement);
                if (prefabOvr != null)
                {
                    prefab = prefabOvr.Prefab;
                }

                return prefab;
            }

            set
            {
                PrefabOverride prefabOvr = base.GetOrCreateChild<PrefabOverride>(OverrideElement);
                prefabOvr.Prefab = value;
            }
        }

        public IPrefabOverride Override
        {
            get
            {
                return base.GetChild<IPrefabOverride>(OverrideElement);
            }
        }

        #region IHierarchical Members

        /// <summary>
        /// Recursive get children
        /// </summary>
        /// <returns>Children</returns>
        public override IEnumerable<DomObject> GetChildren()
        {
            return this.GetObjectRefs();
        }
        #endregion

        #region ITreeListable Members

        /// <summary>
        /// Returns a list of the types children used in the tree browser
        /// </summary>
        /// <returns>An IEnumerable list of children</returns>
        public IEnumerable<DomObject> GetListableChildren()
        {
            List<DomObject> children = new List<DomObject>();
            // When there is no override child, the list holds a single null entry rather than
            // being empty.
            children.Add(this.InternalObject.GetChild(OverrideElement));
            return children;
        }

        #endregion

        protected override List<DomObject> GetObjectRefs()
        {
            // As in the Prefab getter, an instance without an override child has no references.
            PrefabOverride prefabOvr = base.GetChild<PrefabOverride>(OverrideElement);
            return prefabOvr != null ? prefabOvr.GetAllReferences() : new List<DomObject>();
        }
    }
}
