using System.Collections.Generic;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Base of the Dom object interfaces that refer to another object: the reference is held in
    /// the first URI attribute of the object's type, and its target must have the interface T</summary>
    public class DomObjectReference<T> : DomObjectInterface, IDomObjectReference<T>, IHierarchical where T : class
    {
        /// <summary>Gets or sets the Dom object referred to (the resolved URI attribute)</summary>
        public DomObject InternalReference
        {
            get
            {
                DomUri uri = UriAttribute != null ? InternalObject.GetAttribute(UriAttribute) as DomUri : null;
                return uri != null ? uri.Resolve() : null;
            }
            set { InternalObject.SetAttribute(UriAttribute, value != null ? new DomUri(value) : null); }
        }

        /// <summary>Gets or sets the target's interface T</summary>
        public T Reference
        {
            get
            {
                DomObject target = InternalReference;
                return target != null ? target.CreateInterface<T>() : null;
            }
            set { InternalReference = GetInternalObject(value); }
        }

        /// <summary>Gets whether the object has the interface T</summary>
        public virtual bool CanReference(DomObject domObject)
        {
            return domObject != null && domObject.CanCreateInterface<T>();
        }

        /// <summary>Shows the target's (logical) children, so references can be browsed like their targets and
        /// bounded by them (a locator's asset reference by the asset's model)</summary>
        public override IEnumerable<DomObject> GetChildren()
        {
            DomObject target = InternalReference;
            return target != null ? DomLogicalHierarchy.GetChildren(target) : new DomObject[0];
        }

        protected override bool CanAttach(DomObject domObject)
        {
            return FindUriAttribute(domObject.Type) != null;
        }

        private DomMetaAttribute UriAttribute
        {
            get { return FindUriAttribute(InternalObject.Type); }
        }

        private static DomMetaAttribute FindUriAttribute(DomComplexType type)
        {
            foreach (DomMetaAttribute attribute in type.Attributes)
            {
                if (attribute.Type.TypeEnum == DomSimpleType.SimpleType.Uri)
                    return attribute;
            }
            return null;
        }
    }
}
