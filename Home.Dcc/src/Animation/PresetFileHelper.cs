using System.IO;

namespace Home.Dcc.Animation
{
    /// <summary>
    /// Reads and writes a compression preset (.acp) file: the preset text as it is.
    /// </summary>
    public static class PresetFileHelper
    {
        public static void SaveToFile(string preset, string fileName)
        {
            File.WriteAllText(fileName, preset);
        }

        public static string LoadFromFile(string fileName)
        {
            return File.ReadAllText(fileName).Trim();
        }
    }
}
