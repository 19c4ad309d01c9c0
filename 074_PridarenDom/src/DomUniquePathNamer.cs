using Sce.Atf;

namespace Pridaren.Dom
{
    /// <summary>
    /// Namer that makes ids unique among siblings, so that each DomObject has a unique
    /// path of ids separated by '/'</summary>
    public class DomUniquePathNamer : DomNamer
    {
        /// <summary>
        /// Constructor</summary>
        /// <param name="collection">Collection whose DomObjects are named</param>
        public DomUniquePathNamer(DomCollection collection)
            : this(collection, '_')
        {
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="collection">Collection whose DomObjects are named</param>
        /// <param name="suffixSeparator">Character separating a name from its numeric suffix</param>
        public DomUniquePathNamer(DomCollection collection, char suffixSeparator)
        {
            m_collection = collection;
            m_suffixSeparator = suffixSeparator;
            m_namer = new UniqueNamer(m_suffixSeparator);
        }

        /// <summary>
        /// Tells this namer that a subtree is about to be added</summary>
        /// <param name="subtree">The subtree that's about to be added</param>
        public override void BeginAdding(DomObject subtree)
        {
            // Fills the namer with the ids already used by the subtree's siblings, so the added
            // ids are made unique against them.
            InitNamerWithSiblings(subtree);
            // Remembered so that Add does not clear the sibling names for children of the same
            // parent.
            m_lastParent = subtree.Parent;
        }

        /// <summary>
        /// Tells this namer that a subtree was just added</summary>
        /// <param name="subtree">The subtree that was just added</param>
        public override void EndAdding(DomObject subtree)
        {
            // Dropping the recorded names means the next operation starts from an empty namer.
            m_namer.Clear();
            m_lastParent = null;
        }

        /// <summary>
        /// Adds a DomObject to naming system, renaming it if its id is already used by a sibling</summary>
        /// <param name="domObject">DomObject to add</param>
        public override void Add(DomObject domObject)
        {
            // Names are unique only among siblings, so a change of parent starts a fresh set;
            // consecutive adds under one parent share the set.
            if (m_lastParent != domObject.Parent)
            {
                m_namer.Clear();
                m_lastParent = domObject.Parent;
            }

            string id = domObject.Id;
            // Objects with a null id are left unnamed and take no part in uniqueness.
            if (id != null)
            {
                // With separator '_', a second "box" under the same parent may come back as a
                // suffixed name such as "box_1".
                string uniqueId = m_namer.Name(id);
                if (uniqueId != id)
                    domObject.SetId(uniqueId);
            }
        }

        /// <summary>
        /// Removes a DomObject from naming system</summary>
        /// <param name="domObject">DomObject to remove</param>
        public override void Remove(DomObject domObject)
        {
        }

        /// <summary>
        /// Return a unique name given a desired name, among the DomObject's siblings</summary>
        /// <param name="domObject">DomObject providing context</param>
        /// <param name="desiredName">Desired name of DomObject</param>
        /// <returns>Unique name of DomObject</returns>
        public override string MakeUnique(DomObject domObject, string desiredName)
        {
            // Every call rebuilds the sibling names, so it also discards state left by
            // BeginAdding.
            InitNamerWithSiblings(domObject);
            return m_namer.Name(desiredName);
        }

        /// <summary>
        /// Finds a DomObject by its path of ids separated by '/', starting with the root's id</summary>
        /// <param name="name">Path of DomObject</param>
        /// <returns>DomObject of given path or null if unsuccessful search</returns>
        public override DomObject Find(string name)
        {
            DomObject current = m_collection.RootDomObject;
            // "root/a/b" splits to ["root","a","b"]; the first part must equal the root's own id.
            string[] parts = name.Split(new char[] { '/' });
            if (parts[0] != current.Id)
                return null;

            for (int i = 1; i < parts.Length; i++)
            {
                bool found = false;
                // Takes the first child with a matching id; siblings sharing an id beyond the
                // first can't be reached this way.
                foreach (DomObject child in current.Children)
                {
                    if (child.Id == parts[i])
                    {
                        current = child;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return null;
            }
            return current;
        }

        private void InitNamerWithSiblings(DomObject domObject)
        {
            m_namer.Clear();
            DomObject parent = domObject.Parent;
            if (parent != null)
            {
                foreach (DomObject sibling in parent.Children)
                {
                    // The object itself is skipped so that keeping its current name does not count
                    // as a clash.
                    if (sibling != domObject)
                    {
                        string id = sibling.Id;
                        if (id != null)
                            m_namer.Name(id);
                    }
                }
            }
        }

        private DomCollection m_collection;
        private UniqueNamer m_namer;
        private DomObject m_lastParent;
        private char m_suffixSeparator;
    }
}
