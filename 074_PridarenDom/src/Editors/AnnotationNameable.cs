using Pridaren.Collections;

namespace Pridaren.Dom.Editors
{
    /// <summary>DOM per-object annotation for name support</summary>
    [DomObjectInterface(Stateless = true)]
    public class AnnotationNameable : DomObjectInterface, INameable
    {
        /// <summary>
        /// Returns whether this interface can attach itself to the DomObject based on the DomObject's meta type</summary>
        /// <param name="domObject">DomObject to check if interface can be attached to</param>
        /// <returns>Whether interface can be attached to the given DomObject</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            // CanAttach caches the name attribute for this object's type, and Name needs CanAttach
            // to have run first.
            m_nameAttribute = domObject.Type.FindAnnotation("pridaren.dom.editors", "name");
            return m_nameAttribute != null;
        }

        /// <summary>
        /// Gets or sets the name</summary>
        public string Name
        {
            // A value that is not a string reads back as null.
            get { return InternalObject.GetAttribute(m_nameAttribute) as string; }
            set { InternalObject.SetAttribute(m_nameAttribute, value); }
        }

        private string m_nameAttribute;
    }
}
