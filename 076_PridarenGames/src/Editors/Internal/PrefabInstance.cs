namespace Pridaren.Games.Editors.Internal
{
    using System;
    using System.Collections.Generic;
    using Pridaren.Dom;
    using Pridaren.Dom.Editors;

    /// <summary>
    /// Defines a prefab relationship between the current dom object and the prefab model.
    /// </summary>
    public class PrefabInstance : GameObject, ITreeListable
    {
        [DomComplexType("prefabInstanceType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("override", "prefabInstanceType", "gap")]
        public static DomMetaElement OverrideElement;

        #region IHierarchical & IParented members

        /// <summary>
        /// Set or get the prefab.
        /// </summary>
        public IPrefab PrefabReference
        {
            get
            {
                // Null when there is no override child; reading never creates one.
                IPrefab prefab = null;

                PrefabOverride prefabOverride = GetChild<PrefabOverride>(OverrideElement);
                if (prefabOverride != null)
                {
                    prefab = prefabOverride.PrefabReference;
                }

                return prefab;
            }
            set
            {
                // The prefab link lives on the override child, which is created on the first
                // assignment.
                PrefabOverride prefabOverride = GetOrCreateChild<PrefabOverride>(OverrideElement);
                prefabOverride.PrefabReference = value;
            }
        }

        /// <summary>
        /// Get the prefab override object.
        /// </summary>
        public PrefabOverride PrefabOverride
        {
            get
            {
                // Unlike the PrefabReference setter, this never creates the override.
                DomObject child = this.InternalObject.GetChild(OverrideElement);
                if (child != null)
                {
                    return child.CreateInterface<PrefabOverride>();
                }

                return null;
            }
        }

        /// <summary>
        /// Returns all prefab children.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            // An instance's children are the references gathered by its override, not its DOM
            // children.
            return this.GetObjectRefs();
        }
        #endregion

        #region IReferenceable members

        public IEnumerable<DomObject> GetListableChildren()
        {
            // Always a one-item list holding the override element, or null when there is none.
            return new List<DomObject> { InternalObject.GetChild(OverrideElement) };
        }

        /// <summary>
        /// Retrieves the object references on this game object metadata object
        /// </summary>
        /// <returns>A list of dom objects</returns>
        protected override List<DomObject> GetObjectRefs()
        {
            // Get the assets that are 'used' by this client object instance
            PrefabOverride po = base.GetChild<PrefabOverride>(OverrideElement);
            // An instance without an override child has no references.
            if (po == null)
            {
                return new List<DomObject>();
            }
            return po.GetAllReferences();
        }

        /// <summary>
        /// Get a prefab and its children's dom objects.
        /// </summary>
        /// <param name="prefab">The prefab to query.</param>
        /// <returns>Returns an enumeration of dom object references.</returns>
        public IEnumerable<DomObject> GetPrefabs(IPrefab prefab)
        {
            // Depth-first with each prefab ahead of its sub prefabs; for A with subs B and C,
            // where B has D, the result is A, B, D, C. A null prefab gives an empty list.
            List<DomObject> prefabs = new List<DomObject>();
            if (prefab != null)
            {
                prefabs.Add(prefab.InternalObject);
                // Sub prefabs are only walked when the prefab exposes IHierarchical.
                IHierarchical hierarchical = prefab.As<IHierarchical>();
                if (hierarchical != null)
                {
                    foreach (IPrefab child in prefab.SubPrefabs)
                    {
                        prefabs.AddRange(GetPrefabs(child));
                    }
                }
            }
            return prefabs;
        }

        #endregion
    }
}
