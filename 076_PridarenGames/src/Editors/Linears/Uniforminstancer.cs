using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.VectorMath;
using Pridaren.Dom.Editors;
using Pridaren.Editors;
using System;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    /// Client wrapper for uniform instancer types
    /// </summary>
    public class UniformInstancer : DomObjectInterface, IInstancer, IModifier, IHierarchical, IConstructible
    {
        #region Interface Overrides

        /// <summary>
        /// Can this wrapper wrap the object?
        /// </summary>
        /// <param name="domObject">Object to consider wrapping</param>
        /// <returns>True iff the object type is assignable to the type wrapped by this class</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            // Derived complex types are accepted as well as the exact uniform instancer type.
            return Type.IsAssignableFrom(domObject.Type);
        }
        #endregion

        #region IInstancer

        /// <summary>
        /// Gets all unique instances.
        /// </summary>
        /// <returns>An array of the unique instances.</returns>
        public InstanceInfo[] GetAllInstances()
        {
            // The attribute is cast straight to bool, so it must hold a boolean value when
            // instances are built.
            bool isOrientOnLinear = (bool)InternalObject.GetAttribute(OrientOnLinearAttribute);

            var instancee = InternalObject.Parent.CreateInterface<ILinear>();

            // Without an ILinear parent, or when nothing has changed, the previous array is
            // returned; before the first build that array is empty.
            if (instancee != null && m_recalcInstances)
            {
                int count = InstanceCount;
                // Only the list handed back by Instances is cleared; the instanceMatrix children
                // themselves are not removed here.
                Instances.Clear();
                m_instances = new InstanceInfo[count];
                for (int i = 0; i < count; i++)
                {
                    // The parameter runs from 0 up to but never reaching 1: with a count of 4 it
                    // takes 0, 0.25, 0.5 and 0.75, so no copy lands at t = 1.
                    float t = i / (float)count;
                    Matrix4F xform = instancee.Interpolate(t);

                    // Re-orient out the gradient along the curve
                    if (!isOrientOnLinear)
                    {
                        // Elements 12 to 14 of the matrix hold the translation; keeping only those
                        // drops the rotation taken from the curve.
                        xform = Matrix4F.CreateTranslation(new Vec3F(xform.M[12], xform.M[13], xform.M[14]));
                    }
                    
                    // Snap references that point at nothing are skipped, so only resolved targets
                    // reach the projection.
                    if (SnapRefernces.Count > 0)
                    {
                        List<DomObject> collection = new List<DomObject>();
                        foreach (IDomObjectReference obj in SnapRefernces)
                        {
                            if (obj.InternalReference != null)
                            {
                                collection.Add(obj.InternalReference);
                            }
                        }

                        xform = InstancerUtils.Project(xform, collection, ProjectionDirection, InternalObject, (bool)InternalObject.GetAttribute(BiDirectionalProjectionAttribute));
                    }

                    // Adding an instanceMatrix child raises a child-inserted event that sets the
                    // recalculation flag again; resetting the flag after the loop clears it.
                    AddInstance(xform);
                    m_instances[i] = new InstanceInfo(InstanceRefernce, xform);
                }
                // The flag is cleared only after every instance is built, so the next call reuses
                // this array until a DOM change marks it stale.
                m_recalcInstances = false;
            }
            return m_instances;
        }

        /// <summary>
        /// Marks the instancer as invalid, forcing an instance recalculation on the next request
        /// </summary>
        public void Invalidate()
        {
            // Only a flag is set; the rebuild waits until GetAllInstances is next called.
            m_recalcInstances = true;
        }

        // Adds an instance transform.
        private void AddInstance(Matrix4F xform)
        {
            // The child is created, filled with the matrix, and then attached to the instancer.
            var transform = InternalObject.CreateChild(InstanceMatrixElement);
            DomObjectUtil.SetMatrix(transform, xform);
            InternalObject.AddChild(InstanceMatrixElement, transform);
        }


        /// <summary>
        /// Gets/sets the number of instances.
        /// </summary>
        public int InstanceCount
        {
            get
            {
                // The attribute is cast straight to int, so it must hold an integer value.
                return (int)InternalObject.GetAttribute(NumInstancesAttribute);
            }
            set
            {
                InternalObject.SetAttribute(NumInstancesAttribute, value);
            }
        }

        /// <summary>
        /// Gets the instanced object reference.
        /// </summary>
        public IDomObjectReference InstanceRefernce
        {
            get
            {
                return GetChild<IDomObjectReference>(InstanceElement);
            }
        }

        /// <summary>
        /// The snap references.
        /// </summary>
        public IList<IDomObjectReference> SnapRefernces
        {
            get
            {
                return GetChildren<IDomObjectReference>(SnapToObjectElement);
            }
        }

        /// <summary>
        /// Projection direction
        /// </summary>
        public Vec3F ProjectionDirection
        {
            get
            {
                // Reading the direction creates the projection child when it is missing, so even a
                // read can change the DOM.
                return InternalObject.GetOrCreateChild(ProjectionElement).GetVector();
            }
            set
            {
                InternalObject.GetOrCreateChild(ProjectionElement).SetVector(value);
            }
        }

        public IList<DomObject> Instances
        {
            get
            {
                return InternalObject.GetChildren(InstanceMatrixElement);
            }
        }
        #endregion

        #region IModifier/IHierarchical
        /// <summary>
        /// Gets the instance and snap reference children of the underlying DomObject
        /// </summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();
            // Instance references are listed ahead of snap references; the generated
            // instanceMatrix children are not part of the hierarchy.
            children.AddRange(InternalObject.GetChildren(InstanceElement));
            children.AddRange(InternalObject.GetChildren(SnapToObjectElement));
            return children;
        }
        #endregion
        #region IConstructible

        /// <summary>
        /// Perform any operations necessary after the DomNode for this object has been constructed
        /// </summary>
        public void Construct()
        {
            // The projection child is created up front, so the direction is in place before
            // instances are built.
            InternalObject.GetOrCreateChild(ProjectionElement);
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Callback to handle any ChildInserted DOM events to this DomObject.
        /// </summary>
        /// <param name="e">ChildEventArgs specifying the change to the DomObject.</param>
        protected override void OnChildInserted(ChildEventArgs e)
        {
            // Any structural change under the instancer marks the cached instances stale.
            m_recalcInstances = true;
        }

        /// <summary>
        /// Callback to handle any ChildRemoved DOM events to this DomObject.
        /// </summary>
        /// <param name="e">ChildEventArgs specifying the change to the DomObject.</param>
        protected override void OnChildRemoved(ChildEventArgs e)
        {
            m_recalcInstances = true;
        }

        /// <summary>
        /// Callback to handle any AttributeChanged DOM events to this DomObject.
        /// </summary>
        /// <param name="e">AttributeEventArgs specifying the change to the DomObject.</param>
        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            // A change to the count, orientation or projection attributes makes the next request
            // rebuild the instances.
            m_recalcInstances = true;
        }

        /// <summary>
        /// Callback to handle any ValueChanged Editor events to this DomObject, or its descendants.
        /// </summary>
        /// <param name="e">ValueEventArgs specifying the change to the DomObject.</param>
        protected override void OnChildValueChanged(ValueEventArgs e)
        {
            m_recalcInstances = true;
        }
        #endregion

        #region Skema
        [DomComplexType("uniformInstancerType", "gap")]
        public static DomComplexType Type;

        [DomMetaElement("instance", "uniformInstancerType", "gap")]
        public static DomMetaElement InstanceElement;

        [DomMetaElement("snapToObject", "uniformInstancerType", "gap")]
        public static DomMetaElement SnapToObjectElement;

        [DomMetaElement("projection", "uniformInstancerType", "gap")]
        public static DomMetaElement ProjectionElement;

        [DomMetaElement("instanceMatrix", "uniformInstancerType", "gap")]
        public static DomMetaElement InstanceMatrixElement;

        [DomMetaAttribute("numInstances", "uniformInstancerType", "gap")]
        public static DomMetaAttribute NumInstancesAttribute;

        [DomMetaAttribute("orientOnLinear", "uniformInstancerType", "gap")]
        public static DomMetaAttribute OrientOnLinearAttribute;

        [DomMetaAttribute("biDirectionalProjection", "uniformInstancerType", "gap")]
        public static DomMetaAttribute BiDirectionalProjectionAttribute;
        
        #endregion
        /// <summary>
        /// The array starts empty, so GetAllInstances returns an empty array rather than null
        /// before anything is built.
        /// </summary>
        private InstanceInfo[] m_instances = new InstanceInfo[0];
        
        // Flags that we should recalculate instances, e.g. an instance was added
        private bool m_recalcInstances = true;
    }
}
