using System.IO;

namespace SceneUpdaterLib
{
    /// <summary>
    /// The upgrade stylesheets, embedded from src/Resources, one step between two scene versions
    /// each.
    /// </summary>
    internal static class Transformations
    {
        internal static string su_0_1_0_to_0_5_0 { get { return Load("su_0_1_0_to_0_5_0"); } }
        internal static string su_0_5_0_to_0_5_1 { get { return Load("su_0_5_0_to_0_5_1"); } }
        internal static string su_0_5_1_to_0_8_0 { get { return Load("su_0_5_1_to_0_8_0"); } }
        internal static string su_0_8_0_to_0_8_1 { get { return Load("su_0_8_0_to_0_8_1"); } }

        private static string Load(string name)
        {
            // Resources are named SceneUpdaterLib.Resources.<name>.xslt, and each read loads the
            // resource again. If a name is absent, the stream is null and the StreamReader
            // constructor throws.
            using (Stream stream = typeof(Transformations).Assembly.GetManifestResourceStream("SceneUpdaterLib.Resources." + name + ".xslt"))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
