/*
 * Tests ComponentManifest. LoadManifest writes a fixed manifest into a new folder, points the
 * static BuildPath at it and loads it. The tests look components up by model path, edit them while
 * counting ComponentChange events, and then save and reload to check what was kept, including the
 * uid given to a component that had none.
 */
using System.IO;
using NUnit.Framework;

namespace CharacterComponent.Tests
{
    [TestFixture]
    public class ComponentManifestTests
    {
        /// <summary>
        /// Body sits in a group with path chars/male, uid 00ff, a LOD 1 model and one colour map;
        /// Hat sits outside the group, with no uid and a model path that includes its folder.
        /// </summary>
        const string Manifest =
            "<COMPONENT_MANIFEST><CUSTOM><COMPONENT_GROUP>" +
            "<COMPONENT name='Body' path='chars/male' uid='00ff'><MODEL file='body.mdl'><LOD>1</LOD></MODEL>" +
            "<SKIN><MATERIAL type='Asian'><MAPS name='skin'><MAP type='colourMap'>c.dds</MAP></MAPS></MATERIAL></SKIN></COMPONENT>" +
            "</COMPONENT_GROUP><COMPONENT name='Hat'><MODEL file='chars/hat.mdl'/></COMPONENT></CUSTOM></COMPONENT_MANIFEST>";

        /// <summary>The manifest above, written to components.xml in a new build folder and loaded.</summary>
        private static ComponentManifest LoadManifest(out string dir, out string file)
        {
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // BuildPath.Path is static, so each load sets it to the folder it just made.
            BuildPath.Path = dir;
            file = Path.Combine(dir, "components.xml");
            File.WriteAllText(file, Manifest);
            ComponentManifest manifest = new ComponentManifest();
            manifest.Load(file);
            return manifest;
        }

        [Test]
        public void FindsByModelEditsWithEventsAndSavesWithNewUids()
        {
            string dir, file;
            ComponentManifest manifest = LoadManifest(out dir, out file);

            // The lookup ignores case, and the colour map resolves under the component path's
            // textures folder.
            Component body = manifest.GetComponentsByModel("Chars/Male/Body.mdl")[0];
            Assert.AreEqual("chars/male/textures/c.dds", body.Materials[0].ColourMap);
            int changes = 0;
            body.ComponentChange += delegate { changes++; };
            body.Name = "Torso";
            body.Materials[0].Name = "pale";
            body.LodEnabled[3] = true;
            // The three edits raise two ComponentChange events between them.
            Assert.AreEqual(2, changes);
            manifest.Save();

            manifest.Load(file);
            Component hat = manifest.GetComponentsByModel("chars/hat.mdl")[0];
            // The Hat, which had no uid, gets 0100 when saved; 0x00ff + 1 = 0x0100.
            Assert.AreEqual("0100", hat.SelectSingleNode("@uid").Value);
            body = manifest.GetComponentsByModel("chars/male/body.mdl")[0];
            Assert.AreEqual("Torso", body.Name);
            Assert.AreEqual("pale", body.Materials[0].Name);
            // LodEnabled[3] sets LodEnabled3, LOD 1 from the file stays on, and LOD 2 stays off.
            Assert.IsTrue(body.LodEnabled.LodEnabled1 && body.LodEnabled.LodEnabled3 && !body.LodEnabled.LodEnabled2);
            Directory.Delete(dir, true);
        }

        [Test]
        public void AModelMovedFromASubfolderToTheBuildFolderReadsBack()
        {
            string dir, file;
            ComponentManifest manifest = LoadManifest(out dir, out file);

            Component body = manifest.GetComponentsByModel("chars/male/body.mdl")[0];
            // Setting a bare file name reads back unchanged, with no folder added.
            body.Model = "body.mdl";
            Assert.AreEqual("body.mdl", body.Model);
            Directory.Delete(dir, true);
        }
    }
}
