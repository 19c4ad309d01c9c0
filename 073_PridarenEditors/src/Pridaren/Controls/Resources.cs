/*
 * Registers one new square bitmap per image name with ResourceUtil when the class is first used,
 * and keeps each full key in a field so controls can find the image in the shared image lists.
 */
using System.Drawing;

namespace Pridaren.Controls
{
    /// <summary>Names of the controls' images, registered with ResourceUtil (blank placeholders)</summary>
    public static class Resources
    {
        public static readonly string SearchImage = Register("Search", 16);
        public static readonly string GreenPlusIndicatorImage = Register("GreenPlusIndicator", 13);
        public static readonly string LockIndicatorImage = Register("LockIndicator", 13);
        public static readonly string RedCheckIndicatorImage = Register("RedCheckIndicator", 13);

        static Resources()
        {
        }

        private static string Register(string name, int size)
        {
            // The prefix keeps these keys apart from other registered names; for example, "Search"
            // becomes "Pridaren.Controls.Search".
            string key = "Pridaren.Controls." + name;
            ResourceUtil.RegisterImage(key, new Bitmap(size, size));
            return key;
        }
    }
}
