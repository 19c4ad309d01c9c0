/*
 * Loads the Dom editors' strings through a ResourceManager and, when the class is first used,
 * reads each embedded PNG and registers it with ResourceUtil. Every image field runs Register in
 * its initializer and keeps the key that Register returns. Field initializers run in the order
 * they are written, before the body of the static constructor.
 */
using System.Drawing;
using System.IO;
using System.Resources;
using Pridaren.Controls;

namespace Pridaren.Dom
{
    /// <summary>
    /// The strings (Strings.resx) and images (Resources/*.png, blank placeholders) of the Dom
    /// editors. Each image field holds the name the image is registered under with ResourceUtil,
    /// which also keys it in the shared image lists.</summary>
    public static class Resources
    {
        /// <summary>The strings, read through Localization</summary>
        public static readonly ResourceManager Instance = new ResourceManager("Pridaren.Dom.Strings", typeof(Resources).Assembly);

        /// <summary>
        /// Each initializer registers its image once and keeps the key, e.g. AddItemImage holds
        /// "Pridaren.Dom.AddItem".
        /// </summary>
        public static readonly string AddItemImage = Register("AddItem");
        public static readonly string DeleteItemImage = Register("DeleteItem");
        public static readonly string UpArrowImage = Register("UpArrow");
        public static readonly string DownArrowImage = Register("DownArrow");
        public static readonly string DocumentAddImage = Register("DocumentAdd");
        public static readonly string DocumentLockImage = Register("DocumentLock");
        public static readonly string DocumentCheckOutImage = Register("DocumentCheckOut");
        public static readonly string DocumentGetLatestImage = Register("DocumentGetLatest");
        public static readonly string DocumentRevertImage = Register("DocumentRevert");
        public static readonly string DocumentRefreshImage = Register("DocumentRefresh");
        public static readonly string DocumentWarningImage = Register("DocumentWarning");
        public static readonly string FactoryImage = Register("Factory");
        public static readonly string DomRepositoryImage = Register("DomRepository");
        public static readonly string DomCollectionImage = Register("DomCollection");
        public static readonly string DomObjectImage = Register("DomObject");
        public static readonly string SearchImage = Register("Search");
        public static readonly string PackageImage = Register("Package");
        public static readonly string ReferenceNullImage = Register("ReferenceNull");
        public static readonly string ReferenceImage = Register("Reference");
        public static readonly string ReferenceOverrideImage = Register("ReferenceOverride");
        public static readonly string LayerImage = Register("Layer");
        /// <summary>
        /// The key stored here is "Pridaren.Dom.Asset".
        /// </summary>
        public static readonly string Asset = Register("Asset");

        /// <summary>
        /// Because this static constructor is declared explicitly, the runtime runs the field
        /// initializers on the first access to any member, not at some earlier moment it picks.
        /// </summary>
        static Resources()
        {
        }

        // registers the embedded Resources/<name>.png under "Pridaren.Dom.<name>"
        private static string Register(string name)
        {
            // The same key names the image in ResourceUtil and, with ".png" added, the manifest
            // resource, e.g. "Pridaren.Dom.Search.png".
            string key = "Pridaren.Dom." + name;
            // If no resource has that name, the stream is null and Image.FromStream throws, which
            // fails the class's initialization.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(key + ".png"))
            {
                // The new Bitmap is a copy that no longer needs the stream, so closing the stream
                // at the end of the using block is harmless.
                ResourceUtil.RegisterImage(key, new Bitmap(Image.FromStream(stream)));
            }
            return key;
        }
    }
}
