using System.Drawing;
using System.Windows.Forms;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// The kind of an element: its pins, its picture and the control it may show</summary>
    public interface IElementType
    {
        /// <summary>Whether elements of this type only join wires</summary>
        bool IsConnector { get; }

        IPin[] InputPins { get; }

        IPin[] OutputPins { get; }

        Image Image { get; set; }

        /// <summary>Gets a control for editing the element, placed at the given client bounds, or null</summary>
        Control GetElementControl(Rectangle bounds);
    }
}
