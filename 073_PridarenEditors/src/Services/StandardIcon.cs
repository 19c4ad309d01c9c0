/*
 * Gives each standard command image a key prefixed with "StandardIcon." and registers a blank 16
 * by 16 bitmap under that key with ResourceUtil when the class is initialized.
 */
using System.Drawing;
using Pridaren.Controls;

namespace Pridaren.Editors.Services
{
    /// <summary>Names of the standard command images, registered with ResourceUtil (blank placeholders)</summary>
    public static class StandardIcon
    {
        public static readonly string Data = Register("Data");
        public static readonly string Delete = Register("Delete");
        public static readonly string Document = Register("Document");
        public static readonly string FitToSize = Register("FitToSize");
        public static readonly string Folder = Register("Folder");
        public static readonly string Lock = Register("Lock");
        public static readonly string Selection = Register("Selection");

        /// <summary>
        /// An explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// registrations run on the class's first use.
        /// </summary>
        static StandardIcon()
        {
        }

        private static string Register(string name)
        {
            // For example, Register("Lock") registers and returns "StandardIcon.Lock".
            string key = "StandardIcon." + name;
            ResourceUtil.RegisterImage(key, new Bitmap(16, 16));
            return key;
        }
    }
}
