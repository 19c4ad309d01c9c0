/*
 * Links a placed instance of a prefab to that prefab and records what the instance changes. The
 * prefab is stored as a URI attribute. A tree of sub-overrides mirrors the prefab's sub-prefabs.
 * An optional override-data object of the prefab's own type holds replacement object-reference
 * lists. For each object-reference element, the override's list is used once it has any entry;
 * otherwise the prefab's list is used, and both GetSlots and GetObjectRefs follow this rule. Edits
 * go through AddSlot and Replace, which create the override data on demand, and child insert and
 * remove handlers resync sub-overrides and raise logical-hierarchy events for this object and its
 * nearest enclosing PrefabInstance.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using ObjectSlot = Pridaren.Dom.Editors.ObjectSlot;
using Pridaren.Dom.Internal;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Models;

namespace SceneInterfaces
{
	public class PrefabOverride : DomObjectInterface, IPrefabOverride
	{
		[DomComplexType("prefabOverrideType", "gap")]
		public static DomComplexType Type;

		[DomMetaElement("subOverride", "prefabOverrideType", "gap")]
		internal static DomMetaElement SubOverrideElement;

		[DomMetaElement("overrideData", "prefabOverrideType", "gap")]
		internal static DomMetaElement OverrideDataElement;

		[DomMetaAttribute("prefab", "prefabOverrideType", "gap")]
		internal static DomMetaAttribute PrefabAttribute;

		/// <summary>
		/// Registers the object being attached as a listener of the resolved prefab, the same
		/// registration the Prefab setter makes, so an object that already carries a prefab
		/// attribute when attached also observes its prefab.
		/// </summary>
		protected override bool CanAttach(DomObject domObject)
		{
			if (Prefab != null)
				Prefab.InternalObject.AddListener(domObject);

			return base.CanAttach(domObject);
		}


		/// <summary>
		/// The getter resolves the URI on every call and returns null when the attribute is unset
		/// or does not resolve. The setter stores a URI to the new prefab and adds one sub-override
		/// per sub-prefab.
		/// </summary>
		public IPrefab Prefab
		{
			get
			{
				var prefabUri = InternalObject.GetAttribute(PrefabAttribute) as DomUri;

				// Assumes the prefab attribute holds a DomUri; a missing attribute yields no prefab.
				var dom = prefabUri != null ? prefabUri.Resolve() : null;

				if (dom != null)
					return dom.CreateInterface<IPrefab>();

				return null;
			}
			set
			{
				var newPrefab = new DomUri(value.InternalObject);
				InternalObject.SetAttribute(PrefabAttribute, newPrefab);

				// make sure to observe any changes made to the prefab
				value.InternalObject.AddListener(InternalObject);

				foreach (var child in value.SubPrefabs)
				{
					var subOverride = CreateChild<PrefabOverride>(SubOverrideElement);
					// Setting Prefab on each new sub-override recurses into that prefab's own
					// sub-prefabs, so the whole sub-prefab tree is mirrored.
					subOverride.Prefab = child;
					InternalObject.AddChild(SubOverrideElement, subOverride.InternalObject);
				}
			}
		}

		public IList<IPrefabOverride> Children
		{
			get { return GetChildren<IPrefabOverride>(SubOverrideElement); }
		}

		/// <summary>
		/// Returns the override-data child, or null when there is none and create is false. A
		/// created object has the prefab's type, so it offers the same reference elements as the
		/// prefab. This object then listens to it, and creating one requires Prefab to resolve.
		/// </summary>
		public DomObject GetOverride(bool create)
		{
			var overrideData = InternalObject.GetChild(OverrideDataElement);

			if (overrideData == null && create)
			{
				overrideData = new DomObject(Prefab.InternalObject.Type);
				InternalObject.AddChild(OverrideDataElement, overrideData);
				overrideData.AddListener(this.InternalObject);
			}

			return overrideData;
		}

		#region Implementation of IHierarchical

		/// <summary>
		/// Sub-override objects come first, then the effective reference objects chosen by
		/// GetObjectRefs.
		/// </summary>
		public override IEnumerable<DomObject> GetChildren()
		{
			var children = new List<DomObject>();
			children.AddRange(InternalObject.GetChildren(SubOverrideElement));
			children.AddRange(GetObjectRefs());
			return children;
		}

		#endregion

		#region Implementation of IListable

		public void GetInfo(ItemInfo info)
		{
			// Requires the prefab to resolve, since the label is taken from its name.
			info.Label = Prefab.Name;
		}

		#endregion

		#region Implementation of ISlotHandler

		/// <summary>
		/// Offers a slot for each ObjectRef-typed element of the prefab type, owned by whichever
		/// object currently supplies that list. Example: with MaxOccurs 2, a prefab holding two
		/// references and an empty override give no slot, while an override holding one reference
		/// gives a slot owned by the override.
		/// </summary>
		public IEnumerable<ObjectSlot> GetSlots()
		{
			var slots = new List<ObjectSlot>();

			var prefabObject = Prefab.InternalObject;
			var prefabOverride = InternalObject.GetChild(OverrideDataElement);
			var children = prefabObject.Type.Children;

			foreach (var child in children)
			{
				if (ObjectRef.Type.IsAssignableFrom(child.Type))
				{
					var owner = prefabObject;

					if (prefabOverride != null && prefabOverride.GetChildren(child).Count > 0)
						owner = prefabOverride;

					if (owner.GetChildren(child).Count < child.MaxOccurs)
						slots.Add(new ObjectSlot(owner, child));
				}
			}

			return slots;
		}

		public bool CanAddSlot(ObjectSlot slot, DomObject domObject)
		{
			var references = slot.Owner.GetChildren(slot.Child);

			// to maintain reference counting, hook up the object ref into a local object ref and use that to check ref validity
			var tmpOwner = new DomObject(slot.Owner.Type);
			var tmpRef = new DomObject(slot.Child);
			tmpOwner.AddChild(slot.Child, tmpRef);
			var ior = tmpRef.CreateInterface<IDomObjectReference>();

			bool res = ior.CanReference(domObject);

			// Detaching the probe reference leaves the slot's real owner untouched by the validity
			// check.
			tmpOwner.RemoveChild(tmpRef);

			// Both conditions must hold: the object must be referenceable and the owner must still
			// be below MaxOccurs for that element.
			return res && references.Count < slot.Child.MaxOccurs;
		}

		/// <summary>
		/// A slot owned by the prefab object is redirected into the override data, created if
		/// needed, so adding through an instance leaves the prefab unchanged. A slot already owned
		/// by override data is filled directly.
		/// </summary>
		public void AddSlot(ObjectSlot slot, DomObject domObject)
		{
			if (slot.Owner == Prefab.InternalObject)
			{
				var sceneOverride = GetOverride(true);
				AddSlot(sceneOverride, slot.Child, domObject);
			}
			else
			{
				AddSlot(slot.Owner, slot.Child, domObject);
			}
		}

		public bool CanReplace(IDomObjectReference reference, DomObject domObject)	
		{
			// No MaxOccurs check is needed because a replacement leaves the count unchanged.
			return reference.CanReference(domObject);
		}

		/// <summary>
		/// The element is looked up by name in the override type, which is the prefab's type.
		/// Example: if the prefab holds [A, B, C] and B is replaced by X with no override yet, the
		/// override becomes [A', X, C'], where A' and C' are new references to the same targets.
		/// Once an override list exists, the old reference is removed and the new one is appended
		/// at the end.
		/// </summary>
		public void Replace(IDomObjectReference reference, DomObject domObject)
		{
			var name = reference.InternalObject.MetaElement.Name;
			var prefabOverride = GetOverride(true);
		
			var slot = prefabOverride.Type.GetChild(name);
			var newRef = CreateRef(slot, domObject);

			if (prefabOverride.GetChildren(slot).Count == 0)
			{
				// The first override for an element takes over the prefab's whole list, so the
				// other prefab references are carried over alongside the replacement.
				foreach (var prefabRef in Prefab.InternalObject.GetChildren(slot))
				{
					if (prefabRef == reference.InternalObject)
						prefabOverride.AddChild(slot, newRef.InternalObject);
					else
						prefabOverride.AddChild(slot, CreateRef(slot, prefabRef.CreateInterface<IDomObjectReference>().InternalReference).InternalObject);
				}
			}
			else
			{
				prefabOverride.RemoveChild(reference.InternalObject);
				prefabOverride.AddChild(slot, newRef.InternalObject);
			}
		}

		/// <summary>
		/// Builds a reference to domObject for the given element and attaches it under parent; no
		/// MaxOccurs check is made here.
		/// </summary>
		private void AddSlot(DomObject parent, DomMetaElement slot, DomObject domObject)
		{
			var newChild = new DomObject(slot);
			var ir = newChild.CreateInterface<IDomObjectReference>();
			ir.InternalReference = domObject;
			parent.AddChild(slot, newChild);
		}

		#endregion

		#region Implementation of IReferenceOwner

		/// <summary>
		/// Reports the prefab attribute as this object's only URI reference.
		/// </summary>
		public IEnumerable<DomMetaAttribute> References
		{
			get { return new[] { PrefabAttribute }; }
		}

		public bool ResolveOnLoad(DomMetaAttribute uriMeta)
		{
			return false;
		}

		/// <summary>
		/// When the referenced prefab is removed and this override sits directly under a
		/// PrefabInstance that has a parent, the whole instance is removed from that parent.
		/// </summary>
		public void OnReferenceTargetRemoved(DomMetaAttribute uriMeta)
		{
			if (PrefabAttribute == uriMeta &&
				InternalObject.Parent.CanCreateInterface<PrefabInstance>() &&
				InternalObject.Parent.Parent != null)
			{
				InternalObject.Parent.Parent.RemoveChild(InternalObject.Parent);
			}
		}

		#endregion

		#region IDomObjectInterface Overrides

		/// <summary>
		/// The branches are tested in order, so a child matching several only takes the first.
		/// Sub-override resync is skipped while the command queue is undoing or redoing.
		/// </summary>
		protected override void OnChildInserted(ChildEventArgs e)
		{
			if (e.NewChild.CanCreateInterface<IDomObjectReference>())
			{
				RaiseAddReferenceEvent(e.NewChild.CreateInterface<IDomObjectReference>());
			}
			else if (e.NewChild.CanCreateInterface<IPrefab>() && !CommandQueue.IsUndoingOrRedoing)
			{
				UpdateSubHierarchy();
			}
			else if (e.NewChild.CanCreateInterface<PrefabOverride>())
			{
				RaiseHierarchyChangedEvent();
			}
		}

		protected override void OnChildRemoved(ChildEventArgs e)
		{
			if (e.NewChild.CanCreateInterface<IDomObjectReference>())
			{
				RaiseRemoveReferenceEvent(e.NewChild.CreateInterface<IDomObjectReference>());
			}
			else if (e.NewChild.CanCreateInterface<IPrefab>() && !CommandQueue.IsUndoingOrRedoing)
			{
				UpdateSubHierarchy();
				RaiseHierarchyChangedEvent();
			}
		}

		/// <summary>
		/// Depth-first: this level's effective references are followed by each sub-override's
		/// result, recursively.
		/// </summary>
		public List<DomObject> GetAllReferences()
		{
			var result = new List<DomObject>();

			result.AddRange(GetObjectRefs());

			foreach (var child in InternalObject.GetChildren(SubOverrideElement))
			{
				var sub = child.CreateInterface<PrefabOverride>();
				result.AddRange(sub.GetAllReferences());
			}

			return result;
		}

		/// <summary>
		/// Returns the first sub-override whose resolved prefab equals the given one, or null.
		/// </summary>
		private DomObject FindSubOverride(IPrefab prefab)
		{
			DomObject res = null;

			foreach (var child in InternalObject.GetChildren(SubOverrideElement))
			{
				var sub = child.CreateInterface<PrefabOverride>();
				if (sub.Prefab == prefab)
				{
					res = child;
					break;
				}
			}

			return res;
		}

		/// <summary>
		/// Every current sub-override starts as a removal candidate. Matches are kept, and missing
		/// sub-prefabs get new sub-overrides. Example: subs for P1 and P2 with sub-prefabs now P2
		/// and P3 add a sub for P3 and drop P1.
		/// </summary>
		private void UpdateSubHierarchy()
		{
			var prefab = Prefab;
			var removables = new List<DomObject>();

			removables.AddRange(InternalObject.GetChildren(SubOverrideElement));

			foreach (var child in prefab.SubPrefabs)
			{
				var existing = FindSubOverride(child);

				if (existing == null)
				{
					var newSub = CreateChild<PrefabOverride>(SubOverrideElement);
					newSub.Prefab = child;
					InternalObject.AddChild(SubOverrideElement, newSub.InternalObject);
				}
				else
				{
					removables.Remove(existing);
				}
			}

			foreach (var sub in removables)
			{
				InternalObject.GetChildren(SubOverrideElement).Remove(sub);
			}
		}

		/// <summary>
		/// Returns an empty list when the prefab doesn't resolve. Example: if the override holds
		/// one reference for an element and the prefab holds three, only the override's one is
		/// returned.
		/// </summary>
		private List<DomObject> GetObjectRefs()
		{
			var refs = new List<DomObject>();

			if (Prefab != null)
			{
				var prefabObject = Prefab.InternalObject;
				var prefabOverride = InternalObject.GetChild(OverrideDataElement);
				var children = prefabObject.Type.Children;

				foreach (var child in children)
				{
					if (ObjectRef.Type.IsAssignableFrom(child.Type))
					{
						if (prefabOverride != null && prefabOverride.GetChildren(child).Count > 0)
							refs.AddRange(prefabOverride.GetChildren(child));
						else
							refs.AddRange(prefabObject.GetChildren(child));
					}
				}
			}

			return refs;
		}

		// faked notification to the layers for since the Children function is not used by base class but is overridden in this Interface.
		private void RaiseHierarchyChangedEvent()
		{
			// Empty old and new child lists signal that this node changed without describing a
			// difference.
			var emptyList = new List<DomObject>();
			var evt = new DomLogicalHierarchyEventArgs(InternalObject, emptyList, emptyList);
			DomLogicalHierarchy.RaiseLogicalHierarchyChanged(evt);

			var prefabInstance = GetPrefabInstance();

			if (prefabInstance != null)
			{
				var prefabInstEvt = new DomLogicalHierarchyEventArgs(prefabInstance, emptyList, emptyList);
				DomLogicalHierarchy.RaiseLogicalHierarchyChanged(prefabInstEvt);
			}
		}

		/// <summary>
		/// The new list is the current children, which already include the inserted reference, and
		/// the old list is the same without it. The same pair is raised again for the enclosing
		/// prefab instance.
		/// </summary>
		private void RaiseAddReferenceEvent(IDomObjectReference newRef)
		{
			var newChildren = new List<DomObject>();
			newChildren.AddRange(GetChildren());

			var oldChildren = new List<DomObject>();
			oldChildren.AddRange(newChildren);
			oldChildren.Remove(newRef.InternalObject);

			var evt = new DomLogicalHierarchyEventArgs(InternalObject, oldChildren, newChildren);
			DomLogicalHierarchy.RaiseLogicalHierarchyChanged(evt);

			var prefabInstance = GetPrefabInstance();

			if (prefabInstance != null)
			{
				var prefabInstEvt = new DomLogicalHierarchyEventArgs(prefabInstance, oldChildren, newChildren);
				DomLogicalHierarchy.RaiseLogicalHierarchyChanged(prefabInstEvt);
			}
		}

		/// <summary>
		/// Mirrors RaiseAddReferenceEvent: the old list contains the reference and the new list
		/// omits it.
		/// </summary>
		private void RaiseRemoveReferenceEvent(IDomObjectReference newRef)
		{
			var oldChildren = new List<DomObject>();
			oldChildren.AddRange(GetChildren());

			var newChildren = new List<DomObject>();
			newChildren.AddRange(oldChildren);
			newChildren.Remove(newRef.InternalObject);

			var evt = new DomLogicalHierarchyEventArgs(InternalObject, oldChildren, newChildren);
			DomLogicalHierarchy.RaiseLogicalHierarchyChanged(evt);

			var prefabInstance = GetPrefabInstance();

			if (prefabInstance != null)
			{
				var prefabInstEvt = new DomLogicalHierarchyEventArgs(prefabInstance, oldChildren, newChildren);
				DomLogicalHierarchy.RaiseLogicalHierarchyChanged(prefabInstEvt);
			}
		}

		/// <summary>
		/// Starts from the parent, not this object, and returns the nearest ancestor that can be a
		/// PrefabInstance, or null.
		/// </summary>
		private DomObject GetPrefabInstance()
		{
			DomObject result = null;
			var parent = InternalObject.Parent;

			while(parent != null)
			{
				if(parent.CanCreateInterface<PrefabInstance>())
				{
					result = parent;
					break;
				}

				parent = parent.Parent;
			}

			return result;
		}

		/// <summary>
		/// The reference is returned detached, and callers attach it under the element they choose.
		/// </summary>
		private IDomObjectReference CreateRef(DomMetaElement slot, DomObject domObject)
		{
			var newChild = new DomObject(slot);
			var ir = newChild.CreateInterface<IDomObjectReference>();
			ir.InternalReference = domObject;

			return ir;
		}

		#endregion
	}
}
