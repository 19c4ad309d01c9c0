using System;

using Pridaren.Editors.Selection;

using Pridaren.Collections;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Paths of DomObject objects that are SelectionAdapted to DomObject's</summary>
    public class DomSelectionAdaptor : MultiSelectionAdaptor<Path<DomObject>, DomObject>
    {
        /// <summary>
        /// Constructor</summary>
        public DomSelectionAdaptor()
        {
        }

        /// <summary>
        /// Constructor from other object</summary>
        /// <param name="other">Other selection object</param>
        public DomSelectionAdaptor(Multiselection<Path<DomObject>> other)
            : base(other)
        {
        }

        /// <summary>
        /// Convert from DomObject to Path&lt;DomObject&gt;</summary>
        /// <param name="item">DomObject</param>
        /// <returns>Path&lt;DomObject&gt;</returns>
        protected override Path<DomObject> Convert(DomObject item)
        {
            // The reverse Convert takes the path's Last element. The object must end the path from
            // GetPath for a round trip to return it.
            return new Path<DomObject>(item.GetPath());
        }

        /// <summary>
        /// Convert from Path&lt;DomObject&gt; to DomObject</summary>
        /// <param name="item">Path&lt;DomObject&gt;</param>
        /// <returns>DomObject</returns>
        protected override DomObject Convert(Path<DomObject> item)
        {
            return item.Last;
        }
    }

    /// <summary>
    /// Paths of DomObject objects that are SelectionAdapted to objects of the generic type</summary>
    public class DomSelectionAdaptor<T> : MultiSelectionAdaptor<Path<DomObject>, T> where T : class
    {
        /// <summary>
        /// Constructor</summary>
        public DomSelectionAdaptor()
        {
        }

        /// <summary>
        /// Constructor from other object</summary>
        /// <param name="other">Other selection object</param>
        public DomSelectionAdaptor(Multiselection<Path<DomObject>> other)
            : base(other)
        {
        }

        /// <summary>
        /// Convert from DomObject interface to Path&lt;DomObject&gt;</summary>
        /// <param name="item">T interface containing DomObject</param>
        /// <returns>Path&lt;DomObject&gt;</returns>
        protected override Path<DomObject> Convert(
            T item)
        {
            // Only DomObjectInterface wrappers can be converted. Any other T throws instead of
            // being skipped.
            DomObjectInterface itemAsDomObjectInterface = item as DomObjectInterface;
            if (itemAsDomObjectInterface == null)
                throw new InvalidOperationException("item isn't a DomObjectInterface");

            return new Path<DomObject>(itemAsDomObjectInterface.InternalObject.GetPath());
        }

        /// <summary>
        /// Convert from Path&lt;DomObject&gt; to DomObject interface</summary>
        /// <param name="item">Path&lt;DomObject&gt;</param>
        /// <returns>T interface containing DomObject</returns>
        protected override T Convert(Path<DomObject> item)
        {
            // The result is built from the last object in the path.
            return item.Last.CreateInterface<T>();
        }
    }
}
