/*
 * Loads images and icons from the manifest resources of the assembly that calls in; an unknown
 * resource name gives null rather than an exception.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Pridaren.Utilities
{
    /// <summary>Drawing helpers: images and icons embedded in the calling assembly, by manifest resource name.</summary>
    public static class GdiUtil
    {
        /// <summary>
        /// NoInlining keeps this method's own frame, so GetCallingAssembly names the caller's
        /// assembly even where the call would otherwise be inlined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetImage(string resourceName)
        {
            // Copying into a new Bitmap lets the stream be closed, which an image read by
            // FromStream cannot outlive.
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName))
                return stream == null ? null : new Bitmap(Image.FromStream(stream));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Icon GetIcon(string resourceName)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName))
                return stream == null ? null : new Icon(stream);
        }
    }
}
