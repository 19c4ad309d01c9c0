/*
 * Tests a scanner for binaries that name a debug runtime, in two ways. The first runs the
 * scanner's program entry point with command-line arguments and reads the XML report it writes.
 * The second builds a DebugBuildFinder directly, runs it and reads DebugBuilds. Each test's
 * "binaries" are small text files that start with "MZ" and name a runtime DLL. The second test
 * also blocks one subdirectory and scans under another file-system identity, so the blocked
 * directory cannot be listed.
 */
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using NUnit.Framework;

namespace FindDebugBinaries.Tests
{
    public class FindDebugBinariesTests
    {
        [Test]
        public void ReportsOnlyBinariesNamingADebugRuntime()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            File.WriteAllText(Path.Combine(root, "sub", "bad.dll"), "MZ msvcp100d.dll");
            File.WriteAllText(Path.Combine(root, "good.exe"), "MZ msvcp100.dll");
            File.WriteAllText(Path.Combine(root, "notes.txt"), "msvcr90d.dll");
            string report = Path.Combine(root, "report.xml");

            // Main takes one string[] parameter, so the argument array is wrapped as the single
            // element of the object[] that Invoke passes.
            typeof(DebugBuildFinder).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-r", root, "-lf", report } });

            XmlDocument doc = new XmlDocument();
            doc.Load(report);
            XmlNodeList files = doc.SelectNodes("/DebugFileReport/file");
            // Only sub/bad.dll should be reported: good.exe names a runtime without the d suffix,
            // and notes.txt is not a .dll or .exe.
            Assert.AreEqual(1, files.Count);
            StringAssert.EndsWith("bad.dll", files[0].InnerText);
            Directory.Delete(root, true);
        }

        [DllImport("libc")]
        static extern int chmod(string path, int mode);
        [DllImport("libc")]
        static extern int setfsuid(int uid);

        [Test]
        public void SkipsADirectoryItCannotList()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (string sub in new[] { "a", "locked", "z" })
                Directory.CreateDirectory(Path.Combine(root, sub));
            File.WriteAllText(Path.Combine(root, "a", "bad.dll"), "MZ msvcp100d.dll");
            File.WriteAllText(Path.Combine(root, "z", "bad.dll"), "MZ msvcr90d.dll");
            // Mode 0 removes every permission bit, so the scan cannot list "locked".
            chmod(Path.Combine(root, "locked"), 0);
            DebugBuildFinder finder = new DebugBuildFinder(root);

            // as root the mode is ignored, so this thread checks files as nobody while it scans
            int user = setfsuid(65534);
            try
            {
                finder.Run();
            }
            finally
            {
                // setfsuid returns the previous identity, so restoring it here undoes the switch
                // even if Run throws.
                setfsuid(user);
            }

            // Expects the bad.dll under "a" and the one under "z": listing "locked" fails without
            // stopping the rest of the scan.
            Assert.AreEqual(2, finder.DebugBuilds.Length);
            Directory.Delete(root, true);
        }
    }
}
