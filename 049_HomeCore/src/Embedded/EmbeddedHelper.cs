using System.IO;
using System.Reflection;

namespace Home.Core.Embedded
{
    public static class EmbeddedHelper
    {
        /// <summary>
        /// The text of a resource embedded in the assembly; null when it holds no such resource.
        /// </summary>
        public static string ReadEmbeddedContents(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    return null;
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }
    }
}
