using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// A tree of Dom objects stored under one URI (a document). Every object in the tree knows its
    /// collection; changes anywhere in the tree are raised as events here and then by the
    /// repository that holds the collection.</summary>
    public class DomCollection
    {
        /// <summary>Constructor</summary>
        /// <param name="uri">URI of the collection</param>
        /// <param name="rootDomObject">Root of the tree</param>
        public DomCollection(Uri uri, DomObject rootDomObject)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            if (rootDomObject == null)
                throw new ArgumentNullException("rootDomObject");
            m_uri = uri;
            SetRoot(rootDomObject);
        }

        /// <summary>Constructor making an empty root of the schema's root element with the given name</summary>
        /// <param name="uri">URI of the collection</param>
        /// <param name="rootElementName">Name of a root element of a loaded schema</param>
        public DomCollection(Uri uri, XmlQualifiedName rootElementName)
            : this(uri, CreateRoot(rootElementName))
        {
        }

        /// <summary>Constructor making an empty root, naming the attribute that identifies objects</summary>
        /// <param name="uri">URI of the collection</param>
        /// <param name="rootElementName">Name of a root element of a loaded schema</param>
        /// <param name="idAttribute">Name of the attribute that identifies objects (see FindId)</param>
        public DomCollection(Uri uri, XmlQualifiedName rootElementName, string idAttribute)
            : this(uri, rootElementName)
        {
            m_idAttribute = idAttribute;
        }

        /// <summary>Gets the name of the attribute that identifies objects: the one given, else the root type's id attribute</summary>
        public string IdAttribute
        {
            get
            {
                if (m_idAttribute != null)
                    return m_idAttribute;
                return m_root.Type.IdAttribute != null ? m_root.Type.IdAttribute.Name : null;
            }
            internal set { m_idAttribute = value; }
        }

        #region Events

        public event EventHandler<AttributeEventArgs> AttributeChanging;
        public event EventHandler<AttributeEventArgs> AttributeChanged;
        public event EventHandler<ValueEventArgs> ValueChanging;
        public event EventHandler<ValueEventArgs> ValueChanged;
        public event EventHandler<ChildEventArgs> ChildInserting;
        public event EventHandler<ChildEventArgs> ChildInserted;
        public event EventHandler<ChildEventArgs> ChildRemoving;
        public event EventHandler<ChildEventArgs> ChildRemoved;

        #endregion

        /// <summary>Gets or sets the URI; the repository's index follows a change</summary>
        public Uri Uri
        {
            get { return m_uri; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Renamed in the repository first, so a refused URI leaves this one unchanged.
                if (m_repository != null && m_uri != value)
                    m_repository.RenameCollection(value, this);
                m_uri = value;
            }
        }

        /// <summary>Gets the root of the tree</summary>
        public DomObject RootDomObject
        {
            get { return m_root; }
        }

        /// <summary>Gets the repository holding this collection, or null</summary>
        public DomRepository Repository
        {
            get { return m_repository; }
        }

        /// <summary>Gets the schema the collection is written with: the one set, else the loaded schema of the root element's namespace, or null</summary>
        public DomSchema Schema
        {
            set { m_schema = value; }
            get
            {
                if (m_schema != null)
                    return m_schema;
                string ns = m_root.MetaElement != null ? m_root.MetaElement.QualifiedName.Namespace : m_root.Type.Name.Namespace;
                return DomSchemaRegistry.GetSchema(ns);
            }
        }

        private DomSchema m_schema;

        /// <summary>Gets or sets the namer that keeps ids unique as objects are added (it is given the objects already there); may be null</summary>
        public DomNamer Namer
        {
            get { return m_namer; }
            set
            {
                m_namer = value;
                if (value != null)
                    Adopt(m_root);
            }
        }

        /// <summary>Gets or sets whether the editors may write this collection</summary>
        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
            set { m_isReadOnly = value; }
        }

        /// <summary>Finds the object with the given id (through the namer, if any), or null</summary>
        public DomObject FindId(string id)
        {
            if (m_namer != null)
                return m_namer.Find(id);
            DomObject result = null;
            DomObject.For(m_root, delegate(DomObject domObject)
            {
                string objectId = m_idAttribute != null ? domObject.TryGetAttribute(m_idAttribute) as string : domObject.Id;
                if (result == null && objectId == id)
                    result = domObject;
            });
            return result;
        }

        /// <summary>Finds all objects of the given type or of types derived from it, root first</summary>
        public IList<DomObject> FindType(DomComplexType type)
        {
            List<DomObject> result = new List<DomObject>();
            DomObject.For(m_root, delegate(DomObject domObject)
            {
                if (type.IsAssignableFrom(domObject.Type))
                    result.Add(domObject);
            });
            return result;
        }

        /// <summary>Reads the collection again from its URI (or the stream), replacing the tree</summary>
        /// <param name="stream">Stream to read, or null to read the URI</param>
        /// <returns>False if nothing could be read</returns>
        public bool Read(Stream stream)
        {
            DomObject root = DomPersister.Read(m_uri, stream);
            if (root == null)
                return false;
            int index = m_repository != null ? m_repository.IndexOf(this) : -1;
            CollectionEventArgs e = new CollectionEventArgs(index, this, this);
            if (m_repository != null)
                m_repository.OnCollectionReloading(e);
            UnresolveExternalReferences();
            DomObject.For(m_root, delegate(DomObject domObject)
            {
                // the old tree's ids go too, or links by id (a game's "#Layers") find the old objects
                if (m_namer != null)
                    m_namer.Remove(domObject);
                domObject.SetCollection(null);
            });
            SetRoot(root);
            if (m_repository != null)
                m_repository.OnCollectionReloaded(e);
            return true;
        }

        /// <summary>Reads the collection again from its URI (see Read)</summary>
        public bool Reload()
        {
            return Read(null);
        }

        /// <summary>Writes the collection to its URI, or into the stream if it isn't null</summary>
        public void Write(Stream stream)
        {
            DomPersister.Write(m_uri, m_root, stream);
        }

        /// <summary>Switches every object whose type is in the map to the mapped type</summary>
        public void Remap(Dictionary<DomType, DomType> typeMap)
        {
            DomObject.For(m_root, delegate(DomObject domObject)
            {
                DomType newType;
                if (typeMap.TryGetValue(domObject.Type, out newType) && newType is DomComplexType)
                    domObject.SwitchType((DomComplexType)newType);
            });
        }

        /// <summary>
        /// Unresolves the references that cross this collection's border, both ways, so that they
        /// are looked up again (the collection left its repository or was reloaded)</summary>
        public void UnresolveExternalReferences()
        {
            List<DomUri> references = new List<DomUri>();
            DomObject.For(m_root, delegate(DomObject domObject)
            {
                foreach (DomMetaAttribute attribute in domObject.Type.Attributes)
                {
                    DomUri uri = domObject.TryGetAttribute(attribute) as DomUri;
                    if (uri != null && uri.IsResolvedExternal)
                        references.Add(uri);
                }
                foreach (DomUri uri in domObject.GetReferences())
                {
                    if (uri.Parent != null && uri.Parent.Collection != this)
                        references.Add(uri);
                }
            });
            foreach (DomUri uri in references)
                uri.Unresolve();
        }

        public override string ToString()
        {
            return m_uri.ToString();
        }

        internal void SetRepository(DomRepository repository)
        {
            m_repository = repository;
        }

        #region Change notification (called by the objects of the tree)

        internal void OnAttributeChanging(AttributeEventArgs e)
        {
            Raise(AttributeChanging, e);
            if (m_repository != null)
                m_repository.OnAttributeChanging(e);
        }

        internal void OnAttributeChanged(AttributeEventArgs e)
        {
            Raise(AttributeChanged, e);
            if (m_repository != null)
                m_repository.OnAttributeChanged(e);
        }

        internal void OnValueChanging(ValueEventArgs e)
        {
            Raise(ValueChanging, e);
            if (m_repository != null)
                m_repository.OnValueChanging(e);
        }

        internal void OnValueChanged(ValueEventArgs e)
        {
            Raise(ValueChanged, e);
            if (m_repository != null)
                m_repository.OnValueChanged(e);
        }

        internal void OnChildInserting(ChildEventArgs e)
        {
            Raise(ChildInserting, e);
            if (m_repository != null)
                m_repository.OnChildInserting(e);
        }

        internal void OnChildInserted(ChildEventArgs e)
        {
            // the new subtree joins the collection before anyone hears of it
            Adopt(e.NewChild);
            Raise(ChildInserted, e);
            if (m_repository != null)
                m_repository.OnChildInserted(e);
        }

        internal void OnChildRemoving(ChildEventArgs e)
        {
            Raise(ChildRemoving, e);
            if (m_repository != null)
                m_repository.OnChildRemoving(e);
        }

        internal void OnChildRemoved(ChildEventArgs e)
        {
            Raise(ChildRemoved, e);
            if (m_repository != null)
                m_repository.OnChildRemoved(e);
            DomObject.For(e.OldChild, delegate(DomObject domObject)
            {
                if (m_namer != null)
                    m_namer.Remove(domObject);
                domObject.SetCollection(null);
            });
        }

        #endregion

        private void SetRoot(DomObject root)
        {
            m_root = root;
            Adopt(root);
        }

        // makes the subtree part of this collection: ids made unique, mandatory interfaces made
        private void Adopt(DomObject subtree)
        {
            if (m_namer != null)
                m_namer.BeginAdding(subtree);
            DomObject.For(subtree, delegate(DomObject domObject)
            {
                domObject.SetCollection(this);
                if (m_namer != null)
                    m_namer.Add(domObject);
            });
            if (m_namer != null)
                m_namer.EndAdding(subtree);
            DomObject.For(subtree, DomInterfaceRegistry.CreateMandatoryInterfaces);
        }

        private static DomObject CreateRoot(XmlQualifiedName rootElementName)
        {
            DomMetaElement rootElement = DomSchemaRegistry.GetRootElement(rootElementName);
            if (rootElement == null)
                throw new InvalidOperationException("Unknown root element " + rootElementName);
            return new DomObject(rootElement);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }

        private Uri m_uri;
        private DomObject m_root;
        private DomRepository m_repository;
        private DomNamer m_namer;
        private bool m_isReadOnly;
        private string m_idAttribute;
    }
}
