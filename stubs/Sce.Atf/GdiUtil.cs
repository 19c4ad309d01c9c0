// Stands in for the application framework's GdiUtil (Sce.Atf): the called member only.
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sce.Atf
{
    public static class GdiUtil
    {
        /// <summary>The image embedded under that name in the calling assembly (or any loaded one); null if there is none.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image GetImage(string name)
        {
            Image image = Load(Assembly.GetCallingAssembly(), name);
            if (image != null)
                return image;
            foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                image = Load(assembly, name);
                if (image != null)
                    return image;
            }
            return null;
        }

        private static Image Load(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                    return null;
                using (Bitmap loaded = new Bitmap(stream))
                    return new Bitmap(loaded);
            }
        }
    }
}
