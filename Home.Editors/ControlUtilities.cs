using System.Reflection;
using System.Windows.Forms;

namespace Home.Editors
{
    public static class ControlUtilities
    {
        /// <summary>Turns double buffering of a control on or off (the property is protected, so it is set by reflection).</summary>
        public static void DoubleBuffered(Control control, bool enable)
        {
            typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, enable, null);
        }
    }
}
