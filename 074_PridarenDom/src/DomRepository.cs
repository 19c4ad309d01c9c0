using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;

using Sce.Atf;
using Sce.Atf.Applications;

namespace Pridaren.Dom
{
    /// <summary>
    /// A complete set of DomCollections, indexed by collection URI.
    /// Includes many events to monitor dom changes.</summary>
    public class DomRepository : Collection<DomCollection>
    {
        /// <summary>
        /// Constructor</summary>
        public DomRepository()
        {
            // One constraint manager per repository, created here; the attribute, value and child
            // change notifiers below all forward to it after raising their own events.
            m_constraintManager = new DomConstraintManager();
        }

        /// <summary>
        /// Gets a manager to handle data constraints</summary>
        public DomConstraintManager ConstraintManager
        {
            get { return m_constraintManager; }
        }

        #region Events

        /// <summary>
        /// Event that gets raised before a collection has been inserted</summary>
        public event EventHandler<CollectionEventArgs> CollectionInserting;

        /// <summary>
        /// Event that gets raised after a collection has been inserted</summary>
        public event EventHandler<CollectionEventArgs> CollectionInserted;

        /// <summary>
        /// Event that gets raised before a collection is removed</summary>
        public event EventHandler<CollectionEventArgs> CollectionRemoving;

        /// <summary>
        /// Event that gets raised after a collection is removed</summary>
        public event EventHandler<CollectionEventArgs> CollectionRemoved;

        /// <summary>
        /// Event that gets raised before a collection is reloaded from storage</summary>
        public event EventHandler<CollectionEventArgs> CollectionReloading;

        /// <summary>
        /// Event that gets raised after a collection has been reloaded from storage</summary>
        public event EventHandler<CollectionEventArgs> CollectionReloaded;

        /// <summary>
        /// Event that gets raised before a dom attribute is changed.</summary>
        public event EventHandler<AttributeEventArgs> AttributeChanging;

        /// <summary>
        /// Event that gets raised after a dom attribute has changed.</summary>
        public event EventHandler<AttributeEventArgs> AttributeChanged;

        /// <summary>
        /// Event that gets raised before a dom value is changed.</summary>
        public event EventHandler<ValueEventArgs> ValueChanging;

        /// <summary>
        /// Event that gets raised after a dom value has changed.</summary>
        public event EventHandler<ValueEventArgs> ValueChanged;

        /// <summary>
        /// Event that gets raised before a child has been inserted.</summary>
        public event EventHandler<ChildEventArgs> ChildInserting;

        /// <summary>
        /// Event that gets raised after a child has been inserted.</summary>
        public event EventHandler<ChildEventArgs> ChildInserted;

        /// <summary>
        /// Event that gets raised before a child has been removed.</summary>
        public event EventHandler<ChildEventArgs> ChildRemoving;

        /// <summary>
        /// Event that gets raised after a child has been removed.</summary>
        public event EventHandler<ChildEventArgs> ChildRemoved;

        #endregion Events

        /// <summary>
        /// Gets the DomCollection associated with the URI, or null if not in repository</summary>
        public DomCollection this[Uri collectionUri]
        {
            get
            {
                DomCollection collection = null;
                // TryGetValue leaves the out value at its default when the URI is absent, so an
                // unknown URI yields null rather than an exception.
                m_collections.TryGetValue(collectionUri, out collection);
                return collection;
            }
        }

        /// <summary>
        /// Test if the repository has a collection with the given URI</summary>
        /// <param name="collectionUri">Collection URI to test against</param>
        /// <returns>True if a collection with the given URI is in the repository</returns>
        public bool Contains(Uri collectionUri)
        {
            // Looks up the URI dictionary rather than scanning the list, so this checks by URI,
            // not by collection identity.
            return this[collectionUri] != null;
        }

        /// <summary>
        /// Reads a Dom document from storage</summary>
        /// <param name="uri">Document file Uri</param>
        /// <returns>DomCollection, or null if the document can't be loaded</returns>
        public DomCollection ReadCollection(Uri uri)
        {
            DomCollection collection = null;
            try
            {
                // Any exception while reading is swallowed below, so a missing file, a parse
                // failure and a null root all surface the same way, as a null return.
                DomObject root = DomPersister.Read(uri, null);
                if (root != null)
                    collection = new DomCollection(uri, root);
            }
            catch (Exception)
            {
                collection = null;
            }
            return collection;
        }

        /// <summary>
        /// Reads a Dom document from storage, naming the attribute that identifies its objects</summary>
        /// <param name="uri">Document file Uri</param>
        /// <param name="idAttribute">Name of the attribute that identifies objects (see DomCollection.FindId)</param>
        /// <returns>DomCollection, or null if the document can't be loaded</returns>
        public DomCollection ReadCollection(Uri uri, string idAttribute)
        {
            DomCollection collection = ReadCollection(uri);
            if (collection != null)
                collection.IdAttribute = idAttribute;
            return collection;
        }

        /// <summary>
        /// Write the DomCollection</summary>
        /// <param name="collection">DomCollection to write</param>
        /// <exception cref="DomException">Thrown if document can't be written</exception>
        public void WriteCollection(DomCollection collection)
        {
            DomPersister.Write(collection.Uri, collection.RootDomObject, null);
        }

        /// <summary>
        /// Finds DomObject by its DomId string</summary>
        /// <param name="collectionUri">Collection URI</param>
        /// <param name="id">DomId string to search for</param>
        /// <returns>DomObject or null</returns>
        public DomObject FindId(Uri collectionUri, string id)
        {
            DomObject domObject = null;
            DomCollection collection = this[collectionUri];
            if (collection != null)
            {
                domObject = collection.FindId(id);
            }

            return domObject;
        }

        /// <summary>
        /// Finds all DomObjects of the given type in the given collection</summary>
        /// <param name="collectionUri">Collection URI</param>
        /// <param name="type">Dom type</param>
        /// <returns>List of DomObjects found. The list will be empty if none are found.</returns>
        public IList<DomObject> FindType(Uri collectionUri, DomComplexType type)
        {
            // The shared empty array is a fixed-size list, so callers must not add to the result
            // when no collection matches.
            IList<DomObject> list = s_emptyList;
            DomCollection collection = this[collectionUri];
            if (collection != null)
            {
                list = collection.FindType(type);
            }
            return list;
        }

        /// <summary>
        /// Remap types within the collection according to typeMap, if a key is found.
        /// This method will be removed at RTM. Contact tools group if you need this functionality.</summary>
        /// <param name="typeMap">A dictionary of current Type keys to new Type values</param>
        [System.Obsolete("Contact tools group if you need this functionality")]
        public void Remap(Dictionary<Pridaren.Dom.Internal.DomType, Pridaren.Dom.Internal.DomType> typeMap)
        {
            foreach (DomCollection collection in this)
            {
                collection.Remap(typeMap);
            }
        }

        /// <summary>
        /// Removes the collections at all indices</summary>
        protected override void ClearItems()
        {
            // Removing one at a time through RemoveItem, instead of clearing the base list, makes
            // every collection raise its removing and removed events, detach from this repository
            // and drop its external references.
            while (Count > 0)
            {
                RemoveItem(0);
            }
        }

        /// <summary>
        /// Inserts the collection at the given index</summary>
        /// <param name="index">Index to insert at</param>
        /// <param name="item">DomCollection to insert</param>
        protected override void InsertItem(int index, DomCollection item)
        {
            // A null collection is rejected with InvalidOperationException rather than
            // ArgumentNullException.
            if (item == null)
                throw new InvalidOperationException("collection can't be null");
            DomRepository existingRepository = item.Repository;
            // Inserting a collection that already belongs to this repository does nothing: no
            // events are raised and the list is unchanged, so it can never appear twice.
            if (existingRepository != this)
            {
                // The duplicate check comes before detaching from the old repository, so a URI
                // clash leaves the collection where it was.
                CheckForDuplicateUri(item.Uri);

                // A collection belongs to at most one repository; moving it raises the removing
                // and removed events on the old one first.
                if (existingRepository != null)
                    existingRepository.Remove(item);

                // The same args object is passed to both the inserting and inserted events.
                CollectionEventArgs args = new CollectionEventArgs(index, item, item);
                OnCollectionInserting(args);

                base.InsertItem(index, item);

                // The list and the URI dictionary must stay in step; Add throws on a duplicate
                // key, which the earlier check prevents.
                m_collections.Add(item.Uri, item);
                item.SetRepository(this);

                OnCollectionInserted(args);
            }
        }

        /// <summary>
        /// Removes the collection at the given index</summary>
        /// <param name="index">Collection index</param>
        protected override void RemoveItem(int index)
        {
            // The collection is read before base removal, because the index no longer refers to it
            // afterwards.
            DomCollection collection = this[index];

            CollectionEventArgs args = new CollectionEventArgs(index, collection, collection);

            OnCollectionRemoving(args);

            base.RemoveItem(index);

            // Detach and unresolve happen after base removal but before the removed event, so
            // removed handlers see the collection already outside the repository.
            collection.SetRepository(null);

            m_collections.Remove(collection.Uri);

            ResetCollectionReferences(collection);
            OnCollectionRemoved(args);
        }

        /// <summary>
        /// Sets the collection at the given index</summary>
        /// <param name="index">Collection index to replace</param>
        /// <param name="item">New collection</param>
        protected override void SetItem(int index, DomCollection item)
        {
            DomCollection oldCollection = this[index];

            // Replacing a slot with the same instance is a no-op with no events.
            if (oldCollection != item)
            {
                // Checked and detached before anything changes, as in InsertItem, so a URI clash
                // leaves the list as it was and no collection is in two repositories. The old
                // collection's own URI may be reused, since it leaves the dictionary first.
                if (this[item.Uri] != oldCollection)
                    CheckForDuplicateUri(item.Uri);
                if (item.Repository != null)
                    item.Repository.Remove(item);

                CollectionEventArgs args = new CollectionEventArgs(index, oldCollection, oldCollection);

                OnCollectionRemoving(args);

                // The new collection enters the list before its inserting event fires, unlike
                // InsertItem.
                base.SetItem(index, item);

                oldCollection.SetRepository(null);
                m_collections.Remove(oldCollection.Uri);

                ResetCollectionReferences(oldCollection);

                OnCollectionRemoved(args);

                CollectionEventArgs insertedArgs = new CollectionEventArgs(index, item, item);
                OnCollectionInserting(insertedArgs);
                item.SetRepository(this);
                m_collections.Add(item.Uri, item);

                OnCollectionInserted(insertedArgs);
            }
        }

        private void OnCollectionInserting(CollectionEventArgs e)
        {
            // Copying the delegate to a local first keeps an unsubscribe on another thread from
            // making it null between the check and the call.
            var handler = CollectionInserting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCollectionInserted(CollectionEventArgs e)
        {
            var handler = CollectionInserted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCollectionRemoving(CollectionEventArgs e)
        {
            var handler = CollectionRemoving;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCollectionRemoved(CollectionEventArgs e)
        {
            var handler = CollectionRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnCollectionReloading(CollectionEventArgs e)
        {
            var handler = CollectionReloading;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnCollectionReloaded(CollectionEventArgs e)
        {
            var handler = CollectionReloaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnAttributeChanging(AttributeEventArgs e)
        {
            var handler = AttributeChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnAttributeChanged(AttributeEventArgs e)
        {
            var handler = AttributeChanged;
            if (handler != null)
            {
                handler(this, e);
            }

            // Constraint checks run after all subscribers have seen the change.
            m_constraintManager.AttributeChanged(this, e);
        }

        internal void OnValueChanging(ValueEventArgs e)
        {
            var handler = ValueChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnValueChanged(ValueEventArgs e)
        {
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
            m_constraintManager.ValueChanged(this, e);
        }

        internal void OnChildInserting(ChildEventArgs e)
        {
            var handler = ChildInserting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnChildInserted(ChildEventArgs e)
        {
            var handler = ChildInserted;
            if (handler != null)
            {
                handler(this, e);
            }
            m_constraintManager.ChildInserted(this, e);
        }

        internal void OnChildRemoving(ChildEventArgs e)
        {
            var handler = ChildRemoving;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnChildRemoved(ChildEventArgs e)
        {
            var handler = ChildRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
            m_constraintManager.ChildRemoved(this, e);
        }

        /// <summary>
        /// Used by DomCollection to rename itself and update itself in the repository</summary>
        internal void RenameCollection(Uri newUri, DomCollection collection)
        {
            // Checked before the old key is removed, so a taken URI throws with the index as it
            // was. The collection still holds its old URI here, and is never renamed to it.
            CheckForDuplicateUri(newUri);
            m_collections.Remove(collection.Uri);
            m_collections.Add(newUri, collection);
        }

        private void CheckForDuplicateUri(Uri collectionUri)
        {
            // if we attempted to set the collection URI to an existing collection, throw an exception
            DomCollection existingCollection = this[collectionUri];
            if (existingCollection != null)
                throw new InvalidOperationException("Repository already contains a collection with that URI");
        }

        /// <summary>
        /// Unresolves the external references of a collection that has been detached from the repository</summary>
        private void ResetCollectionReferences(DomCollection collection)
        {
            collection.UnresolveExternalReferences();
        }

        private static DomObject[] s_emptyList = new DomObject[] { };

        private Dictionary<Uri, DomCollection> m_collections = new Dictionary<Uri, DomCollection>();
        private DomConstraintManager m_constraintManager;
    }

}
