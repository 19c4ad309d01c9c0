namespace Pridaren.Dom
{
    public class AttributeEventArgs : ValueEventArgs
    {
        public AttributeEventArgs(DomObject domObject, DomMetaAttribute metaAttribute, object oldValue, object newValue)
            : base(domObject, oldValue, newValue)
        {
            MetaAttribute = metaAttribute;
        }

        /// <summary>
        /// Whether this notification may be because the DomObject has mutable state
        /// hidden behind the attributes</summary>
        public new bool Mutable
        {
            // True if either the attribute or the owning object's meta element is marked mutable.
            get { return MetaAttribute.Mutable || base.Mutable; }
        }

        public readonly DomMetaAttribute MetaAttribute;
    }
}
