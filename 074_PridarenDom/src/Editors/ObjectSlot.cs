using System.Collections.Generic;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// A place under an object where a reference to another object can go: a child element whose
    /// type is a reference (IDomObjectReference) that is not yet full. Listers show it as an item.</summary>
    public class ObjectSlot
    {
        public ObjectSlot(DomObject owner, DomMetaElement child)
        {
            Owner = owner;
            Child = child;
        }

        public DomObject Owner { get; private set; }

        public DomMetaElement Child { get; private set; }

        /// <summary>Gets whether a reference to the object may go in the slot (tried on a copy of the owner's type)</summary>
        public bool CanAdd(DomObject domObject)
        {
            IList<DomObject> children = Owner.GetChildren(Child);
            DomObject probeOwner = new DomObject(Owner.Type);
            DomObject probe = new DomObject(Child);
            probeOwner.AddChild(Child, probe);
            IDomObjectReference reference = probe.CreateInterface<IDomObjectReference>();
            bool canReference = reference != null && reference.CanReference(domObject);
            probeOwner.RemoveChild(probe);
            return canReference && children.Count < Child.MaxOccurs;
        }

        /// <summary>Adds a reference to the object in the slot</summary>
        public void Add(DomObject domObject)
        {
            DomObject child = new DomObject(Child);
            child.CreateInterface<IDomObjectReference>().InternalReference = domObject;
            Owner.AddChild(Child, child);
        }
    }

    /// <summary>An object that decides its own reference slots and how references are put in them</summary>
    public interface ISlotHandler
    {
        IEnumerable<ObjectSlot> GetSlots();

        bool CanAddSlot(ObjectSlot slot, DomObject domObject);

        void AddSlot(ObjectSlot slot, DomObject domObject);

        bool CanReplace(IDomObjectReference reference, DomObject domObject);

        void Replace(IDomObjectReference reference, DomObject domObject);
    }
}
