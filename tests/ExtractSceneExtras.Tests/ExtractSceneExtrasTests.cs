/*
 * Tests the Extractor. One test runs its assembly under mono on a hand-written velvabex export and
 * an existing scene file, then checks the scene it rewrites. The export's material "tv" is flagged
 * ScreenActive with Name TV1 and is used by a mesh whose node is translated to 1 2 3. The scene
 * holds that screen (screenId 7), a screen named Old that the export lacks, and a non-screen
 * Chair. The other test calls Extensions.Screen.GetTranslation directly with the static
 * Extractor.Rotate turned on.
 */
using System.Diagnostics;
using System.IO;
using System.Xml;
using NUnit.Framework;

namespace ExtractSceneExtras.Tests
{
    public class ExtractSceneExtrasTests
    {
        /// <summary>
        /// The scene's elements use this namespace both as the default and under the gap prefix, so
        /// the XPath queries below bind it to the prefix s.
        /// </summary>
        private const string Scene = "http://scenes.example/schema/sceneeditor/1_1_0";

        [Test]
        public void MergesTheExportedScreensIntoTheScene()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string export = Path.Combine(dir, "room.xml"), scene = Path.Combine(dir, "room.scene");
            File.WriteAllText(export, "<velvabex xmlns='http://tools.example/velvabex/1_23_0/velvabex'>" +
                "<material name='tv'><customData><attribute name='ScreenActive' value='1'/><attribute name='Name' value='TV1'/></customData></material>" +
                "<node><translate>1 2 3</translate><mesh><vertexArray><primitives shader='|tv'/></vertexArray></mesh></node></velvabex>");
            File.WriteAllText(scene, "<gap:game xmlns='" + Scene + "' xmlns:gap='" + Scene + "' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" +
                "<gap:gameObjectFolder><gap:gameObject name='TV1' xsi:type='videoScreenType' screenId='7'/><gap:gameObject name='Old' xsi:type='videoScreenType'/>" +
                "<gap:gameObject name='Chair'/></gap:gameObjectFolder></gap:game>");
            File.WriteAllText(Path.Combine(dir, "room_extras.scene"), "old");

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Extractor).Assembly.Location + "\" -f \"" + export + "\" -o \"" + scene + "\"");
            start.UseShellExecute = false;
            start.WorkingDirectory = dir;
            // MONO_IOMAP=all lets mono resolve file paths case-insensitively and with backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(start).WaitForExit();

            XmlDocument doc = new XmlDocument();
            doc.Load(scene);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("s", Scene);
            // The TV1 screen gains the export's translation and keeps its screenId of 7.
            Assert.AreEqual("1 2 3", doc.SelectSingleNode("//s:gameObject[@name='TV1' and @screenId='7']/s:translate", ns).InnerText);
            // Only TV1 and Chair remain; the Old screen, which has no entry in the export, is
            // removed.
            Assert.AreEqual(2, doc.SelectNodes("//s:gameObject", ns).Count);
            Assert.IsNotNull(doc.SelectSingleNode("//s:gameObject[@name='Chair']", ns));
            // The room_extras.scene file left beside the scene is expected to be deleted by the
            // run.
            Assert.IsFalse(File.Exists(Path.Combine(dir, "room_extras.scene")));
            Directory.Delete(dir, true);
        }

        [Test]
        public void TurnsZUpExportsAQuarterTurnAboutX()
        {
            // Rotate is static, so the finally block resets it; otherwise the rotation would carry
            // over into tests that run later.
            Extractor.Rotate = true;
            try
            {
                System.Xml.XPath.XPathNodeIterator translate = Extensions.Screen.GetTranslation("1 2 3", "", "");
                Assert.IsTrue(translate.MoveNext());
                // A quarter turn about X maps (x, y, z) to (x, -z, y), so 1 2 3 becomes 1 -3 2,
                // compared within 1e-4.
                Assert.That(Extensions.Conversions.StringToFloatArray(translate.Current.Value), Is.EqualTo(new[] { 1f, -3f, 2f }).Within(1e-4f));
            }
            finally
            {
                Extractor.Rotate = false;
            }
        }
    }
}
