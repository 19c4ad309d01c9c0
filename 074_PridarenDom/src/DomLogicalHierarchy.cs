using System;
using System.Collections.Generic;
using Pridaren.Dom.Editors;

namespace Pridaren.Dom
{
    /// <summary>
    /// The tree as editors show it: an object with an IHierarchical interface chooses its own
    /// children (and, if that interface is a DomObjectInterface, which children it takes);
    /// others show and take their Dom children.</summary>
    public static class DomLogicalHierarchy
    {
        /// <summary>Raised (by RaiseLogicalHierarchyChanged) when an object's logical children change</summary>
        public static event EventHandler<DomLogicalHierarchyEventArgs> HierarchyChanged;

        /// <summary>Gets the logical children of the object</summary>
        public static IEnumerable<DomObject> GetChildren(DomObject parent)
        {
            IHierarchical hierarchical = parent.CreateInterface<IHierarchical>();
            if (hierarchical != null)
                return hierarchical.GetChildren();
            return parent.Children;
        }

        /// <summary>Gets whether the child is one of the parent's logical children</summary>
        public static bool IsChild(DomObject parent, DomObject child)
        {
            foreach (DomObject domObject in GetChildren(parent))
            {
                if (domObject == child)
                    return true;
            }
            return false;
        }

        /// <summary>Gets whether the child can be added under the parent</summary>
        public static bool CanAddChild(DomObject parent, DomObject child)
        {
            DomObjectInterface hierarchical = parent.CreateInterface<IHierarchical>() as DomObjectInterface;
            if (hierarchical != null)
                return hierarchical.CanAddChild(child);
            return parent.CanParent(child);
        }

        /// <summary>Adds the child under the parent, where the parent's hierarchy puts it</summary>
        public static void AddChild(DomObject parent, DomObject child)
        {
            DomObjectInterface hierarchical = parent.CreateInterface<IHierarchical>() as DomObjectInterface;
            if (hierarchical != null)
                hierarchical.AddChild(child);
            else
                DomObjectInterface.AddToFirstElement(parent, child);
        }

        /// <summary>Tells the listeners of HierarchyChanged that an object's logical children changed</summary>
        public static void RaiseLogicalHierarchyChanged(DomLogicalHierarchyEventArgs e)
        {
            EventHandler<DomLogicalHierarchyEventArgs> handler = HierarchyChanged;
            if (handler != null)
                handler(null, e);
        }

        /// <summary>The same as RaiseLogicalHierarchyChanged (some callers use this spelling)</summary>
        public static void RaiseLogicalHirarchyChanged(DomLogicalHierarchyEventArgs e)
        {
            RaiseLogicalHierarchyChanged(e);
        }
    }
}
