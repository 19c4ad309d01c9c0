// Strongly typed access to Resources.resx (the button images; blank placeholders).
namespace ModelComponentEditor.Properties {
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ModelComponentEditor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap accept {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("accept", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap cancel {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("cancel", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap add {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("add", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap delete {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("delete", resourceCulture)));
            }
        }
    }
}
