using System;
using System.IO;

namespace Home.Profile
{
    /// <summary>
    /// The profiling asked of a launched scene: the panels to show and, optionally, the object to
    /// profile. Written to the build's scripts/profile.txt, which the target reads at launch
    /// (--profile).
    /// </summary>
    public class Profiler
    {
        [Flags]
        public enum Panels
        {
            None = 0,
            General = 1,
            Memory = 2,
            Network = 4
        }

        public Panels EnabledPanels { get; set; }

        public string ObjectId { get; set; }

        /// <summary>Writes one "name=value" line each: the panels, then the object when one is set</summary>
        public void Write(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine("panels=" + EnabledPanels);
                if (!String.IsNullOrEmpty(ObjectId))
                    writer.WriteLine("object=" + ObjectId);
            }
        }
    }
}
