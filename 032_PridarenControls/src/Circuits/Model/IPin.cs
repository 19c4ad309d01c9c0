using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// An input or output of an element type; wires join pins of the same type name</summary>
    public interface IPin
    {
        string TypeName { get; }

        /// <summary>Gets an in-place control that edits the value at this pin of the element, or null</summary>
        Control GetPinControl(IElement element, Point clientPoint);
    }
}
