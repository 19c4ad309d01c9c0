using System.Collections.Generic;
using Pridaren.Dom.Internal;

namespace Pridaren.Dom
{
    /// <summary>
    /// Base of the classes that give a Dom object of a registered type a C# interface (see
    /// DomInterfaceRegistry). An instance is attached to one Dom object; unless the class is marked
    /// [DomObjectInterface(Stateless = true)] it is kept on the object and hears its changes
    /// through the overridable On... methods.</summary>
    public abstract class DomObjectInterface : DomObjectListener, IDomObjectInterface
    {
        /// <summary>Gets the Dom object this interface is attached to</summary>
        public DomObject InternalObject
        {
            get { return m_domObject; }
        }

        /// <summary>Gets the collection of the Dom object, or null</summary>
        public DomCollection Collection
        {
            get { return m_domObject.Collection; }
        }

        /// <summary>Gets another interface of the same Dom object, or null</summary>
        public T As<T>() where T : class
        {
            return m_domObject.CreateInterface<T>();
        }

        /// <summary>Gets the objects that this object shows as its children; by default all child objects</summary>
        public virtual IEnumerable<DomObject> GetChildren()
        {
            return m_domObject.Children;
        }

        /// <summary>Gets the interfaces T of the children (GetChildren) that have one</summary>
        public IEnumerable<T> GetChildren<T>() where T : class
        {
            foreach (DomObject child in GetChildren())
            {
                T childInterface = child.CreateInterface<T>();
                if (childInterface != null)
                    yield return childInterface;
            }
        }

        /// <summary>Gets the children of the element as a live list of their interfaces T</summary>
        public IList<T> GetChildren<T>(DomMetaElement metaElement) where T : class
        {
            return DomInterfaceRegistry.CreateInterfaces<T>(m_domObject.GetChildren(metaElement));
        }

        /// <summary>Gets the children of the named element as a live list of their interfaces T</summary>
        protected IList<T> GetChildren<T>(string childName) where T : class
        {
            return DomInterfaceRegistry.CreateInterfaces<T>(m_domObject.GetChildren(childName));
        }

        /// <summary>Gets whether the child could be added under this object</summary>
        public virtual bool CanAddChild(DomObject child)
        {
            return m_domObject.CanParent(child);
        }

        /// <summary>Adds the child under the first child element of this object's type that takes it</summary>
        public virtual void AddChild(DomObject child)
        {
            AddToFirstElement(m_domObject, child);
        }

        /// <summary>Gets the Dom object of a Dom object or of an interface of one; null for anything else</summary>
        public static DomObject GetInternalObject(object domObjectOrInterface)
        {
            DomObject domObject = domObjectOrInterface as DomObject;
            if (domObject != null)
                return domObject;
            IDomObjectInterface domInterface = domObjectOrInterface as IDomObjectInterface;
            return domInterface != null ? domInterface.InternalObject : null;
        }

        public override bool Equals(object obj)
        {
            // stateless interfaces are made anew each time: two views of one object are equal
            DomObjectInterface other = obj as DomObjectInterface;
            return other != null && other.GetType() == GetType() && other.m_domObject == m_domObject;
        }

        public override int GetHashCode()
        {
            return m_domObject != null ? m_domObject.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return m_domObject != null ? m_domObject.ToString() : base.ToString();
        }

        /// <summary>Gets whether this class can view the object (checked before it is attached)</summary>
        protected virtual bool CanAttach(DomObject domObject)
        {
            return true;
        }

        /// <summary>Called once the interface is attached (and, if not stateless, cached on the object)</summary>
        protected internal virtual void OnAfterAttach()
        {
        }

        /// <summary>Called when the value of a child object changes (events forwarded from the children)</summary>
        protected virtual void OnChildValueChanged(ValueEventArgs e)
        {
        }

        protected internal override void OnValueChanged(ValueEventArgs e)
        {
            if (e.DomObject != m_domObject)
                OnChildValueChanged(e);
        }

        /// <summary>Gets whether the Dom object has the interface T</summary>
        public bool Is<T>() where T : class
        {
            return m_domObject.CanCreateInterface<T>();
        }

        /// <summary>Makes a child of the given element (not yet added; the caller adds it) and gives its interface T</summary>
        public T CreateChild<T>(DomMetaElement metaElement) where T : class
        {
            return m_domObject.CreateChild(metaElement).CreateInterface<T>();
        }

        /// <summary>Makes a child of the named element (not yet added; the caller adds it) and gives its interface T</summary>
        public T CreateChild<T>(string childName) where T : class
        {
            return m_domObject.CreateChild(childName).CreateInterface<T>();
        }

        /// <summary>Gets the interface T of the first child of the element; null if there is none</summary>
        protected T GetChild<T>(DomMetaElement metaElement) where T : class
        {
            DomObject child = m_domObject.GetChild(metaElement);
            return child != null ? child.CreateInterface<T>() : null;
        }

        /// <summary>Gets the interface T of the first child of the named element; null if there is none</summary>
        protected T GetChild<T>(string childName) where T : class
        {
            return GetChild<T>(m_domObject.Type.GetChild(childName));
        }

        /// <summary>Gets the interface T of the first child of the element, made and added if there is none</summary>
        protected T GetOrCreateChild<T>(DomMetaElement metaElement) where T : class
        {
            return m_domObject.GetOrCreateChild(metaElement).CreateInterface<T>();
        }

        internal static void AddToFirstElement(DomObject parent, DomObject child)
        {
            foreach (DomMetaElement element in parent.Type.Children)
            {
                if (parent.CanParent(child, element))
                {
                    parent.AddChild(element, child);
                    return;
                }
            }
            throw new System.InvalidOperationException("Incompatible child type");
        }

        internal bool Attach(DomObject domObject)
        {
            // set first: CanAttach may look at the object through InternalObject or As<T>
            m_domObject = domObject;
            if (CanAttach(domObject))
                return true;
            m_domObject = null;
            return false;
        }

        private DomObject m_domObject;
    }
}
