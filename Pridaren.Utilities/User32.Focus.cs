using System.Windows.Forms;

namespace Pridaren.Utilities
{
    public static partial class User32
    {
        /// <summary>Gets the control that has the focus in the active window, or that window; null if none is active</summary>
        public static Control GetFocusedControl()
        {
            Control control = Form.ActiveForm;
            ContainerControl container = control as ContainerControl;
            while (container != null && container.ActiveControl != null)
            {
                control = container.ActiveControl;
                container = control as ContainerControl;
            }
            return control;
        }
    }
}
