/*
 * Runs converttex.exe on a workspace folder of scene and texture files in a TestDepot. It checks
 * that the program opens unopened scenes for edit in subfolders too, reports a scene already
 * opened as in use, adds a new texture, and leaves a submitted texture alone.
 */
using System.Linq;
using NUnit.Framework;

namespace Games.Tests
{
    public class ConvertTexTests
    {
        [Test]
        public void OpensScenesForEditSkipsOpenedOnesAndAddsNewTextures()
        {
            TestDepot depot = new TestDepot();
            depot.Write("art/a.ma", "scene");
            depot.Write("art/sub/b.mb", "scene");
            depot.Write("art/c.ma", "scene");
            depot.Write("art/old.tga", "texture");
            depot.P4.run("add //art/a.ma //art/sub/b.mb //art/c.ma //art/old.tga");
            depot.P4.run("submit -d scenes");
            // c.ma is opened before the program runs, so the program must report it instead of
            // opening it again.
            depot.P4.run("edit //art/c.ma");
            // new.tga is only written to disk and never added, so it is not yet in the depot.
            depot.Write("art/sub/new.tga", "texture");

            string output = depot.RunProgram("converttex.exe", "\"" + depot.Workspace + "/art\"");

            StringAssert.Contains("c.ma is in use", output);
            string[] fstat = depot.P4.run("fstat //art/...");
            // Only the depotFile and action lines are kept. old.tga has no action line because it
            // stays unopened; the expected string relies on fstat listing files in depot-path
            // order.
            string opened = string.Join(" ", fstat.Where(l => l.StartsWith("depotFile") || l.StartsWith("action")));
            Assert.AreEqual("depotFile //art/a.ma action edit depotFile //art/c.ma action edit depotFile //art/old.tga "
                + "depotFile //art/sub/b.mb action edit depotFile //art/sub/new.tga action add", opened);
        }
    }
}
