/*
 * Stores per-instance overrides of a prefab in a DOM-based editor. Each override points at a
 * prefab through a URI attribute, holds one sub-override per nested prefab, and may hold an
 * override-data child built from the prefab root's type. Reads fall back to the prefab's own data
 * wherever no override value is set, and writes create the override-data path on demand. For each
 * reference-typed element, the override data's list replaces the prefab's list as soon as it holds
 * at least one entry. Child insert and remove notifications become logical-hierarchy change
 * events, raised for this node and again for the enclosing PrefabInstance node.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Internal;
using Pridaren.Editors.Commands;

namespace Pridaren.Games.Editors.Internal
{
    
    public class PrefabOverride : DomObjectInterface, IHierarchical, IListable, ISlotHandler, IReferenceOwner, IDomObjectInterface
    {
        /// <summary>
        /// These static fields have no initializers; each attribute ties its field to the named
        /// schema type "prefabOverrideType" and the named member.
        /// </summary>
        [DomComplexType("prefabOverrideType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("subOverride", "prefabOverrideType", "gap")]
        public static DomMetaElement SubOverrideElement;

        [DomMetaElement("overrideData", "prefabOverrideType", "gap")]
        public static DomMetaElement OverrideDataElement;

        [DomMetaAttribute("prefab", "prefabOverrideType", "gap")]
        public static DomMetaAttribute PrefabAttribute;

        #region Attach

        /// <summary>
        /// When the interface attaches, this override's node is added as a listener on the resolved
        /// prefab. Nothing is added if the prefab attribute does not resolve.
        /// </summary>
        protected override bool CanAttach(DomObject domObject)
        {
            IPrefab prefab = PrefabReference;
            if (prefab != null)
            {
                prefab.InternalObject.AddListener(InternalObject);
            }
            return base.CanAttach(domObject);
        }

        #endregion

        /// <summary>
        /// Returns null when the attribute is missing, when it is not a DomUri, or when the URI
        /// resolves to no object. The URI is resolved again on every read, so callers that use it
        /// repeatedly pay for a resolve each time.
        /// </summary>
        public IPrefab PrefabReference
        {
            get
            {
                IPrefab result = null;
                DomUri uri = InternalObject.GetAttribute(PrefabAttribute) as DomUri;
                DomObject loadedObject = uri != null ? uri.Resolve() : null;
                if (loadedObject != null)
                {
                    result = loadedObject.CreateInterface<IPrefab>();
                }
                return result;
            }
            // Needs a non-null value, because its InternalObject is read at once. The order is:
            // store the URI, listen to the prefab, then build one sub-override per nested prefab.
            set
            {
                DomUri uri = new DomUri(value.InternalObject);
                InternalObject.SetAttribute(PrefabAttribute, uri);
                value.InternalObject.AddListener(InternalObject);
                BuildSubOverrides(value);
            }
        }

        public IList<PrefabOverride> SubOverrides
        {
            get
            {
                return GetChildren<PrefabOverride>(SubOverrideElement);
            }
        }

        /// <summary>
        /// Finds the DOM node that holds the value for the given prefab's attribute at childPath.
        /// If this override targets that prefab, writes get the override node, created along the
        /// whole path if needed. Reads get the override node only when it holds a non-default
        /// value, and otherwise get the prefab's own node. If this override targets another prefab,
        /// the sub-overrides are searched depth first and the first non-null hit wins. The result
        /// is null if no override in the tree targets the prefab.
        /// </summary>
        public DomObject GetOverrideDataObjectFromAttribute(IPrefab prefab, DomMetaElement[] childPath, DomMetaAttribute metaAttribute, bool setValue)
        {
            DomObject result = null;
            if (PrefabReference == prefab)
            {
                if (setValue)
                {
                    // For a write, the override-data root and every missing step of childPath are
                    // created, so the caller always gets a node it can set.
                    result = GetOverrideChildDataObject(GetOrCreatePrefabOverride(), childPath, true);
                }
                else 
                {
                    // With no override data at all, nothing has been overridden, so the prefab's
                    // node is returned. A missing path in the prefab throws.
                    result = InternalObject.GetChild(OverrideDataElement);
                    if (result == null)
                    {
                        result = GetOverrideChildDataObject(prefab.InternalObject, childPath, false);
                    }
                    else
                    {
                        // Even on a read, createOverride is true here, so missing steps under
                        // existing override data are created as empty nodes.
                        result = GetOverrideChildDataObject(result, childPath, true);
                        if (metaAttribute != null)
                        {
                            // An override node whose attribute still equals the default counts as
                            // not overridden, so the prefab's value shows through. Example: the
                            // prefab sets the value to 5 and the override node still holds the
                            // default 0, so the prefab's node holding 5 is returned.
                            if (result.GetAttribute(metaAttribute) == metaAttribute.DefaultValue)
                            {
                                result = GetOverrideChildDataObject(prefab.InternalObject, childPath, false);
                            }
                        }
                        else
                        {
                            // With no attribute given, the element's own value is tested for being
                            // default instead.
                            if (result.IsValueDefault)
                            {
                                result = GetOverrideChildDataObject(prefab.InternalObject, childPath, false);
                            }
                        }
                    }
                }
            }
            else
            {
                // The sub-overrides mirror nested prefabs, so a prefab that is not this override's
                // own target can only be matched further down the tree.
                foreach(PrefabOverride prefabOverride in SubOverrides)
                {
                    DomObject subDataObject = prefabOverride.GetOverrideDataObjectFromAttribute(prefab, childPath, metaAttribute, setValue);
                    if (subDataObject != null)
                    {
                        result = subDataObject;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks childPath from root one element at a time. An empty path returns root itself. With
        /// createOverride, each missing step is created and its Value cleared to null, so a new
        /// node starts with no value. Without it, any missing step throws
        /// InvalidOperationException.
        /// </summary>
        private DomObject GetOverrideChildDataObject(DomObject root, DomMetaElement[] childPath, bool createOverride)
        {
            DomObject current = root;
            foreach (DomMetaElement child in childPath)
            {
                DomObject childDataObject = null;
                if (createOverride)
                {
                    if (current.GetChild(child) == null)
                    {
                        childDataObject = current.GetOrCreateChild(child);
                        childDataObject.Value = null;
                    }
                    else
                    {
                        childDataObject = current.GetChild(child);
                    }
                }
                else
                {
                    childDataObject = current.GetChild(child);
                }

                if (childDataObject == null)
                {
                    throw new InvalidOperationException(Localization.Path);
                }
                current = childDataObject;
            }

            return current;
        }

        #region IHierarchical
        
        /// <summary>
        /// The logical children are the sub-override nodes followed by the effective object
        /// references. Those references may be nodes owned by the prefab rather than by this
        /// object.
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            children.AddRange(InternalObject.GetChildren(SubOverrideElement));
            children.AddRange(GetObjectRefs());
            return children;
        }
        
        #endregion

        #region IListable

        /// <summary>
        /// Requires PrefabReference to resolve, since its Name is read directly.
        /// </summary>
        public void GetInfo(Pridaren.Editors.Models.ItemInfo info)
        {
            info.Label = PrefabReference.Name;
        }

        #endregion

        #region ISlotHandler

        /// <summary>
        /// Offers one slot for each reference-typed element of the prefab root's type that still
        /// has room. The slot's owner is the override data when that data already holds entries for
        /// the element, and the prefab otherwise. Example: with MaxOccurs 3, two entries in the
        /// prefab and none in the override, the slot is owned by the prefab. If the override holds
        /// 3 entries, no slot is offered.
        /// </summary>
        public IEnumerable<ObjectSlot> GetSlots()
        {
            List<ObjectSlot> slots = new List<ObjectSlot>();
            DomObject prefabDom = PrefabReference.InternalObject;
            DomObject dataOverride = InternalObject.GetChild(OverrideDataElement);
            DomMetaElement[] children = prefabDom.Type.Children;
            foreach (DomMetaElement child in children)
            {
                if (ObjectRef.Type.IsAssignableFrom(child.Type))
                {
                    DomObject owner = prefabDom;
                    if (dataOverride != null && dataOverride.GetChildren(child).Count > 0)
                    {
                        owner = dataOverride;
                    }
                    
                    if (owner.GetChildren(child).Count < child.MaxOccurs)
                    {
                        slots.Add(new ObjectSlot(owner, child));
                    }
                }
            }
            return slots;
        }

        /// <summary>
        /// Builds a throwaway parent of the owner's type with one empty reference child, so that
        /// CanReference is asked in context, then detaches that child. The answer is true only if
        /// the type check passes and the existing count is still below MaxOccurs.
        /// </summary>
        public bool CanAddSlot(ObjectSlot slot, DomObject domObject)
        {
            IList<DomObject> existingRefs = slot.Owner.GetChildren(slot.Child);
            DomObject scratchObject = new DomObject(slot.Owner.Type);
            DomObject scratchSlot = new DomObject(slot.Child);
            scratchObject.AddChild(slot.Child, scratchSlot);
            IDomObjectReference refInterface = scratchSlot.CreateInterface<IDomObjectReference>();
            bool success = refInterface.CanReference(domObject);
            scratchObject.RemoveChild(scratchSlot);

            return success && existingRefs.Count < slot.Child.MaxOccurs;
        }

        public void AddSlot(ObjectSlot slot, DomObject domObject)
        {
            // Slots owned by the prefab are redirected into this override's data, so the prefab
            // object itself is not changed by this method.
            if (slot.Owner == PrefabReference.InternalObject)
            {
                DomObject dataOverrideChild = GetOrCreatePrefabOverride();
                AddSlot(dataOverrideChild, slot.Child, domObject);
                return;
            }

            AddSlot(slot.Owner, slot.Child, domObject);
        }

        /// <summary>
        /// Only the target type is checked, because a replacement does not change how many
        /// references the element holds.
        /// </summary>
        public bool CanReplace(IDomObjectReference reference, DomObject domObject)
        {
            return reference.CanReference(domObject);
        }

        /// <summary>
        /// Works in the override data and looks up the element by name in its type. That type is
        /// the prefab root's type, because GetOrCreatePrefabOverride builds the data from it.
        /// </summary>
        public void Replace(IDomObjectReference reference, DomObject domObject)
        {
            string childName = reference.InternalObject.MetaElement.Name;          
            DomObject parent = GetOrCreatePrefabOverride();
            DomMetaElement child = parent.Type.GetChild(childName);
            IDomObjectReference newReference = CreateRef(child, domObject);
            if (parent.GetChildren(child).Count == 0)
            {
                // The first override for an element takes over the prefab's whole list, so the
                // other prefab references are carried over alongside the replacement.
                foreach (DomObject prefabRef in PrefabReference.InternalObject.GetChildren(child))
                {
                    // An identity comparison picks out the entry being replaced. Every other
                    // prefab entry is copied as a new reference node to the same target, so the
                    // order is kept and no prefab node is moved. Example: prefab [A, B, C] with B
                    // replaced by D gives override [A, D, C].
                    if (prefabRef == reference.InternalObject)
                        parent.AddChild(child, newReference.InternalObject);
                    else
                        parent.AddChild(child, CreateRef(child, prefabRef.CreateInterface<IDomObjectReference>().InternalReference).InternalObject);
                }
            }
            else
            {
                // The override already owns this element's list, so the old reference node is
                // removed from it. The new node is then added with AddChild rather than inserted
                // at the old index.
                parent.RemoveChild(reference.InternalObject);
                parent.AddChild(child, newReference.InternalObject);
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Same as CreateRef, except that the new reference node is also attached under parent.
        /// </summary>
        private void AddSlot(DomObject parent, DomMetaElement slot, DomObject domObject)
        {
            DomObject slotObject = new DomObject(slot);
            IDomObjectReference reference = slotObject.CreateInterface<IDomObjectReference>();
            reference.InternalReference = domObject;
            parent.AddChild(slot, slotObject);
        }

        #endregion

        #region IReferenceOwner

        /// <summary>
        /// The prefab URI is the only reference attribute this object owns.
        /// </summary>
        public IEnumerable<DomMetaAttribute> References
        {
            get
            {
                return new DomMetaAttribute[] { PrefabAttribute };
            }
        }

        /// <summary>
        /// The prefab URI is not resolved at load time. PrefabReference resolves it lazily instead.
        /// </summary>
        public bool ResolveOnLoad(DomMetaAttribute uriMeta)
        {
            return false;
        }

        /// <summary>
        /// When the prefab target is removed, the whole PrefabInstance node that directly contains
        /// this override is removed from its own parent. A sub-override, whose parent is another
        /// override, does not trigger this.
        /// </summary>
        public void OnReferenceTargetRemoved(DomMetaAttribute uriMeta)
        {
            if (uriMeta == PrefabAttribute
                && InternalObject.Parent.CanCreateInterface<PrefabInstance>()
                && InternalObject.Parent.Parent != null)
            {
                InternalObject.Parent.Parent.RemoveChild(InternalObject.Parent);
            }
        }

        #endregion

        #region Hierarchical Events

        /// <summary>
        /// Dispatches on the kind of node inserted. A reference raises an add-reference event. A
        /// prefab node resyncs the sub-overrides, except while the command queue is undoing or
        /// redoing. A sub-override raises a general hierarchy change.
        /// </summary>
        protected override void OnChildInserted(ChildEventArgs e)
        {
            if (e.NewChild.CanCreateInterface<IDomObjectReference>())
            {
                RaiseAddReferenceEvent(e.NewChild.CreateInterface<IDomObjectReference>());
            }
            else if (e.NewChild.CanCreateInterface<IPrefab>()
                && !CommandQueue.IsUndoingOrRedoing)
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
            // Mirrors OnChildInserted, except that a prefab change also raises a hierarchy change
            // after the resync.
            if (e.NewChild.CanCreateInterface<IDomObjectReference>())
            {
                RaiseRemoveReferenceEvent(e.NewChild.CreateInterface<IDomObjectReference>());
            }
            else if (e.NewChild.CanCreateInterface<IPrefab>()
                && !CommandQueue.IsUndoingOrRedoing)
            {
                UpdateSubHierarchy();
                RaiseHierarchyChangedEvent();
            }
        }

        /// <summary>
        /// Collects the effective references of this override and, recursively, of every
        /// sub-override, depth first and with parents before children.
        /// </summary>
        public List<DomObject> GetAllReferences()
        {
            List<DomObject> referenceList = new List<DomObject>();
            referenceList.AddRange(GetObjectRefs());
            foreach (DomObject subOverride in InternalObject.GetChildren(SubOverrideElement))
            {
                PrefabOverride subPrefabOverride = subOverride.CreateInterface<PrefabOverride>();
                referenceList.AddRange(subPrefabOverride.GetAllReferences());
            }

            return referenceList;
        }

        /// <summary>
        /// Returns the first sub-override node whose prefab compares equal to the given one, or
        /// null if there is none.
        /// </summary>
        private DomObject FindSubOverride(IPrefab prefab)
        {
            DomObject result = null;
            foreach (DomObject subOverride in InternalObject.GetChildren(SubOverrideElement))
            {
                PrefabOverride subPrefabOverride = subOverride.CreateInterface<PrefabOverride>();
                if (subPrefabOverride.PrefabReference == prefab)
                {
                    result = subOverride;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates one override per nested prefab, recursively, so the override tree mirrors the
        /// prefab tree. Called from the setter, so each child's setter builds its own children.
        /// </summary>
        private void BuildSubOverrides(IPrefab prefab)
        {
            foreach (IPrefab subPrefab in prefab.SubPrefabs)
            {
                // The child's prefab is set, which builds its own subtree, before the child is
                // attached here.
                PrefabOverride childOverride = CreateChild<PrefabOverride>(SubOverrideElement);
                childOverride.PrefabReference = subPrefab;
                InternalObject.AddChild(SubOverrideElement, childOverride.InternalObject);
            }
        }

        /// <summary>
        /// Reconciles the sub-overrides with the prefab's current SubPrefabs. Every existing
        /// sub-override starts as a removal candidate. Matches are struck from that list, and
        /// missing ones are created. Example: existing {A, B} and a prefab now holding {B, C}
        /// creates C, keeps B and removes A.
        /// </summary>
        private void UpdateSubHierarchy()
        {
            IPrefab prefab = PrefabReference;
            List<DomObject> removalList = new List<DomObject>();
            removalList.AddRange(InternalObject.GetChildren(SubOverrideElement));
            
            foreach (IPrefab subPrefab in prefab.SubPrefabs)
            {
                DomObject subLocation = FindSubOverride(subPrefab);
                if (subLocation == null)
                {
                    PrefabOverride newOverride = CreateChild<PrefabOverride>(SubOverrideElement);
                    newOverride.PrefabReference = subPrefab;
                    InternalObject.AddChild(SubOverrideElement, newOverride.InternalObject);
                }
                else
                {
                    removalList.Remove(subLocation);
                }
            }

            foreach (DomObject removal in removalList)
            {
                // Leftover sub-overrides are taken out through the list that GetChildren returns.
                InternalObject.GetChildren(SubOverrideElement).Remove(removal);
            }
        }

        #region Refs

        /// <summary>
        /// For each reference-typed element, the result uses the override data's list if it is
        /// non-empty, and the prefab's list otherwise. A single override entry therefore hides all
        /// of the prefab's entries, which is why Replace copies the whole list. The result is empty
        /// when the prefab does not resolve.
        /// </summary>
        private List<DomObject> GetObjectRefs()
        {
            List<DomObject> references = new List<DomObject>();
            if (PrefabReference != null)
            {
                DomObject prefabDom = PrefabReference.InternalObject;
                DomObject dataOverride = InternalObject.GetChild(OverrideDataElement);
                foreach (DomMetaElement child in prefabDom.Type.Children)
                {
                    if (ObjectRef.Type.IsAssignableFrom(child.Type))
                    {
                        DomObject refOwner = prefabDom;
                        if (dataOverride != null && dataOverride.GetChildren(child).Count > 0)
                        {
                            refOwner = dataOverride;
                        }

                        references.AddRange(refOwner.GetChildren(child));
                    }
                }
            }
            return references;
        }

        #endregion
        #region Broadcasting events

        /// <summary>
        /// The same empty list is passed as both the before and after sets. The event goes first to
        /// this node and then to the nearest PrefabInstance ancestor, which is null when there is
        /// none.
        /// </summary>
        private void RaiseHierarchyChangedEvent()
        {
            List<DomObject> refsAdded = new List<DomObject>();
            DomLogicalHierarchyEventArgs eventArgs = new DomLogicalHierarchyEventArgs(InternalObject, refsAdded, refsAdded);
            DomLogicalHierarchy.RaiseLogicalHirarchyChanged(eventArgs);
            DomLogicalHierarchyEventArgs bubbleEventArgs = new DomLogicalHierarchyEventArgs(GetPrefabInstance(), refsAdded, refsAdded);
            DomLogicalHierarchy.RaiseLogicalHirarchyChanged(bubbleEventArgs);
        }

        /// <summary>
        /// The before set is the current logical children with the new reference taken out, and the
        /// after set is the full current list.
        /// </summary>
        private void RaiseAddReferenceEvent(IDomObjectReference newRef)
        {
            List<DomObject> allRefs = new List<DomObject>();
            allRefs.AddRange(GetChildren());
            List<DomObject> childrenWithoutNewRef = new List<DomObject>();
            childrenWithoutNewRef.AddRange(allRefs);
            childrenWithoutNewRef.Remove(newRef.InternalObject);
            DomLogicalHierarchyEventArgs eventArgs = new DomLogicalHierarchyEventArgs(InternalObject, childrenWithoutNewRef, allRefs);
            DomLogicalHierarchy.RaiseLogicalHirarchyChanged(eventArgs);
            DomLogicalHierarchyEventArgs bubbleEventArgs = new DomLogicalHierarchyEventArgs(GetPrefabInstance(), childrenWithoutNewRef, allRefs);
            DomLogicalHierarchy.RaiseLogicalHirarchyChanged(bubbleEventArgs);
        }

        /// <summary>
        /// The lists are used the other way round: the current children are the before set, and the
        /// list without the removed reference is the after set.
        /// </summary>
        private void RaiseRemoveReferenceEvent(IDomObjectReference newRef)
        {
            List<DomObject> allRefs = new List<DomObject>();
            allRefs.AddRange(GetChildren());
            List<DomObject> childrenWithoutRemovedRef = new List<DomObject>();
            childrenWithoutRemovedRef.AddRange(allRefs);
            childrenWithoutRemovedRef.Remove(newRef.InternalObject);
            DomLogicalHierarchyEventArgs eventArgs = new DomLogicalHierarchyEventArgs(InternalObject, allRefs, childrenWithoutRemovedRef);
            DomLogicalHierarchy.RaiseLogicalHirarchyChanged(eventArgs);
            DomLogicalHierarchyEventArgs bubbleEventArgs = new DomLogicalHierarchyEventArgs(GetPrefabInstance(), allRefs, childrenWithoutRemovedRef);
            DomLogicalHierarchy.RaiseLogicalHirarchyChanged(bubbleEventArgs);
        }

        /// <summary>
        /// Searches upward from the parent and returns the nearest ancestor that supports
        /// PrefabInstance, or null if there is none.
        /// </summary>
        private DomObject GetPrefabInstance()
        {
            DomObject parent = null;
            for (DomObject prefabOverride = InternalObject.Parent; prefabOverride != null; prefabOverride = prefabOverride.Parent)
            {
                if (prefabOverride.CanCreateInterface<PrefabInstance>())
                {
                    parent = prefabOverride;
                    break;
                }
            }
            return parent;
        }

        #endregion

        /// <summary>
        /// Creates the override data lazily from the prefab root's type, which requires the prefab
        /// to resolve. It is attached under OverrideDataElement, and this node is added as its
        /// listener.
        /// </summary>
        private DomObject GetOrCreatePrefabOverride()
        {
            DomObject dataOverride = InternalObject.GetChild(OverrideDataElement);
            if (dataOverride == null)
            {
                dataOverride = new DomObject(PrefabReference.InternalObject.Type);
                InternalObject.AddChild(OverrideDataElement, dataOverride);
                dataOverride.AddListener(InternalObject);
            }
            return dataOverride;
        }

        /// <summary>
        /// Builds a detached reference node pointing at domObject; the caller decides where to
        /// attach it.
        /// </summary>
        private IDomObjectReference CreateRef(DomMetaElement slot, DomObject domObject)
        {
            DomObject slotObject = new DomObject(slot);
            IDomObjectReference reference = slotObject.CreateInterface<IDomObjectReference>();
            reference.InternalReference = domObject;
            return reference;
        }


        #endregion

    }
} // namespace Pridaren.Games.Editors.Internal
