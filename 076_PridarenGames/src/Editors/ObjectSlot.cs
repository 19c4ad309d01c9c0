using System;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// Represents a children container for DomObjects
	/// </summary>
	public class ObjectSlot
	{
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="owner">The owner of the slot</param>
		/// <param name="child">The meta element that the slot represents</param>
		public ObjectSlot(DomObject owner, DomMetaElement child)
		{
			Owner = owner;
			Child = child;
		}

		/// <summary>
		/// Determine if all DomObjects can be added to this slot
		/// </summary>
		/// <param name="domObject">Object being added</param>
		/// <returns>True iff the object can be added</returns>
		public bool CanAdd(DomObject domObject)
		{
            // The count is read from the real owner, while the reference test runs on a throwaway
            // parent, so the real owner never receives a probe child.
            var children = Owner.GetChildren(Child);
            
            // Instantiate a temporary owner just for CanReference testing
            var parent = new DomObject(Owner.Type);
            // CanReference is asked of a reference placed under an owner of the same type, so a
            // check that looks at the reference's parent sees the right type.
            var childObject = new DomObject(Child);
            parent.AddChild(Child, childObject);
            var reference = childObject.CreateInterface<IDomObjectReference>();

            var ret = reference.CanReference(domObject);

            // Cleanup the parent
            parent.RemoveChild(childObject);

			// MaxOccurs is compared against the current count, so a slot that is already full
			// refuses any further object even if it could reference it.
			return ret && (children.Count < Child.MaxOccurs);
		}

		/// <summary>
		/// Add the DomObject to the slot
		/// </summary>
		/// <param name="domObject">The object being added to the slot</param>
		public void Add(DomObject domObject)
		{
            // The reference target is set before the child is attached, so the child already
            // points at its target when the owner's insert handling sees it.
            var child = new DomObject(Child);

			// Set the ref to maintain the ref cache
            var reference = child.CreateInterface<IDomObjectReference>();
            reference.InternalReference = domObject;

            Owner.AddChild(Child, child);
		}

		/// <summary>
		/// Equality check for a valid ObjectSlot
		/// </summary>
		/// <param name="obj">Object being check in an ObjectRef</param>
		/// <returns>True if they share the same owner and meta element, false otherwise</returns>
		public override bool Equals(object obj)
		{
			var other = obj as ObjectSlot;
			if (other == null)
				return false;

			// Equality depends only on owner and meta element, so two slots built separately for
			// the same element compare equal.
			return Owner.Equals(other.Owner) && Child.Equals(other.Child);
		}

		public override int GetHashCode()
		{
			// The hash combines the same two fields Equals uses, so equal slots always hash alike.
			return Owner.GetHashCode() ^ Child.GetHashCode();
		}

		public readonly DomObject Owner;
		public readonly DomMetaElement Child;
	}
}
