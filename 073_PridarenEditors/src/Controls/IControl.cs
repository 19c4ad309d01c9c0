using System.Windows.Forms;

namespace Pridaren.Editors.Controls
{
    /// <summary>
    /// This interface should be supported by Control subclasses whose Control property
    /// doesn't return themselves.
    /// </summary>
    public interface IControl
    {
        /// <summary>
        /// Gives the control that should actually be used, which can differ from the object that
        /// implements this interface.
        /// </summary>
        Control Control {get;}
    }
}
