using System.Drawing;
using System.Windows.Forms;

namespace Home.Core.Graphics
{
    /// <summary>
    /// Sets the tools' window icons. The icon art is missing: each type is a blank 32x32
    /// placeholder.
    /// </summary>
    public static class Icon
    {
        public enum IconType
        {
            Caution,
            Solvitra
        }

        public static void SetIcon(Form form, IconType type)
        {
            using (Bitmap bitmap = new Bitmap(32, 32))
                form.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
