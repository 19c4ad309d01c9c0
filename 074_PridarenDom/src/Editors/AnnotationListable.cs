using Pridaren.Editors.Models;

namespace Pridaren.Dom.Editors
{
    /// <summary>DOM per-object annotation for listable support</summary>
    [DomObjectInterface(Stateless = true)]
    public class AnnotationListable : DomObjectInterface, IListable
    {
        /// <summary>
        /// Returns whether this interface can attach itself to the DomObject based on the DomObject's meta type</summary>
        /// <param name="domObject">DomObject to check if interface can be attached to</param>
        /// <returns>Whether interface can be attached to the given DomObject</returns>
        protected override bool CanAttach(DomObject domObject)
        {
            var name = domObject.Type.FindAnnotation("pridaren.dom.editors");
            return name != null;
        }

        /// <summary>
        /// Update the given ItemInfo using information from the DomObject
        /// This is to be called from DomNodeAdapters with lazy ItemInfo initialization
        /// </summary>
        /// <param name="info">ItemInfo to initialize</param>
        public virtual void GetInfo(ItemInfo info)
        {
            // Only an empty label is filled in, so a label set by the caller is kept.
            if (info.Label == string.Empty)
            {
                string name = InternalObject.Type.FindAnnotation("pridaren.dom.editors", "name");
                if (name != null)
                {
                    // The name annotation names an attribute; a null attribute value leaves
                    // the label empty.
                    object value = InternalObject.GetAttribute(name);
                    if (value != null)
                        info.Label = value.ToString();
                }
            }

            if (info.ImageIndex == -1)
            {
                // assumes not to have a default image in case it shares imagelist with other
                // instances of ItemInfo
                string image = InternalObject.Type.FindAnnotation("pridaren.dom.editors", "image");

                if (image != null)
                {
                    // The image key is looked up in the shared ImageList, and a missing key leaves
                    // the index at -1.
                    info.ImageIndex = info.ImageList.Images.IndexOfKey(image);
                }
            }
        }
    }
}
