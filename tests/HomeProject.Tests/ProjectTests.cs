/*
 * Tests reading, saving and path handling of .hdkproj projects in the object model's test folder.
 * Each project has a shared file and a local companion file at LocationOfHdkProjLocal.
 * ProjectReader builds a node tree from both, and ProjectWriter splits the tree back between them.
 * One lamp object, created once for the fixture, gives object nodes a real uuid to resolve.
 */
using System.IO;
using Home.Object;
using Home.Project;
using NUnit.Framework;

namespace Home.Tests
{
    using Project = Home.Project.Project;

    /// <summary>
    /// Projects in the object model's test project folder (ObjectsFolder), with one object, "Lamp".
    /// </summary>
    public class ProjectTests
    {
        /// <summary>
        /// Uuid of the lamp, shared by all tests in the fixture.
        /// </summary>
        static Uuid s_lamp;

        [OneTimeSetUp]
        public void CreateLamp()
        {
            IObjectDef lamp = ObjectManager.Instance.CreateObject();
            ObjectLocalisedItem name = lamp.CreateLocalisedItem("lamp_name");
            name.SetLocalisedPhrase("en-GB", "Lamp");
            lamp.AddLocalisedItem(name);
            // The header name holds the localised key, and the tree shows the object under its
            // en-GB text "Lamp".
            lamp.GetComponent("header").SetValue("name", "lamp_name");
            lamp.Write();
            s_lamp = lamp.Uuid;
        }

        /// <summary>
        /// Writes the shared file and then its local companion, whose path the Project derives from
        /// Location. Returns the shared file's path.
        /// </summary>
        static string Write(string name, string shared, string local)
        {
            string file = Path.Combine(ObjectsFolder.Root, name + ".hdkproj");
            File.WriteAllText(file, "<hdkproj xmlns=\"http://hdk.example/schema/hdkproject\">" + shared + "</hdkproj>");
            Project prj = new Project { Location = file };
            File.WriteAllText(prj.LocationOfHdkProjLocal, "<hdkproj xmlns=\"http://hdk.example/schema/hdkproject\">" + local + "</hdkproj>");
            return file;
        }

        /// <summary>
        /// Project-relative path of an object's object.xml, with the uuid as the folder name.
        /// </summary>
        static string ObjectSrc(string uuid)
        {
            return "build/objects/" + uuid + "/object.xml";
        }

        [Test]
        public void ReadBuildsTheTreeAndMergesTheLocalFile()
        {
            string lamp = s_lamp.ToString();
            string file = Write("Plaza",
                "<group name=\"Props\"><object src=\"" + ObjectSrc(lamp) + "\"/></group><scene src=\"scenes/plaza.scene\"/><file src=\"notes.txt\"/>",
                "<object src=\"" + ObjectSrc(lamp) + "\"><resources><file src=\"build/objects/" + lamp + "/lamp.mdl\"/></resources></object>");

            // The local file's object entry has the same src as the shared one, so its resources
            // are merged into that object node.
            Project prj = new ProjectReader().Read(file);

            // The root takes the project file name without its extension.
            Assert.That(prj.Root.Text, Is.EqualTo("Plaza"));
            Node props = (Node)prj.Root.Nodes[0];
            Assert.That(props, Is.InstanceOf<GroupNode>());
            Assert.That(props.Text, Is.EqualTo("Props"));
            ObjectNode obj = (ObjectNode)props.Nodes[0];
            // The object node shows the lamp's localised name, and its Uuid comes from the uuid
            // folder in its src.
            Assert.That(obj.Text, Is.EqualTo("Lamp"));
            Assert.That(obj.Uuid, Is.EqualTo(lamp));
            ResourceNode resources = (ResourceNode)obj.Nodes[0];
            Assert.That(((Node)resources.Nodes[0]).Src, Is.EqualTo("build/objects/" + lamp + "/lamp.mdl"));
            // Root children keep the file order: group, scene, then the file node, whose text is
            // its src.
            Assert.That(prj.Root.Nodes[1], Is.InstanceOf<SceneNode>());
            Assert.That(((Node)prj.Root.Nodes[2]).Text, Is.EqualTo("notes.txt"));
        }

        [Test]
        public void ASceneWithChildrenIsClosedByItsEndTag()
        {
            string file = Write("Nested", "<scene src=\"scenes/plaza.scene\"><file src=\"scenes/plaza.lua\"/></scene><file src=\"notes.txt\"/>", "");

            Project prj = new ProjectReader().Read(file);

            // The file after the scene's end tag stays a root sibling instead of becoming a second
            // child of the scene.
            Assert.That(prj.Root.Nodes.Count, Is.EqualTo(2));
            Assert.That(prj.Root.Nodes[0].Nodes.Count, Is.EqualTo(1));
            Assert.That(((Node)prj.Root.Nodes[1]).Text, Is.EqualTo("notes.txt"));
        }

        [Test]
        public void AnObjectMissingFromTheRepositoryIsMarked()
        {
            string file = Write("Missing", "<object src=\"" + ObjectSrc("00000000-00000000-00000000-00000001") + "\"/>", "");

            ProjectReader reader = new ProjectReader();
            Node obj = (Node)reader.Read(file).Root.Nodes[0];

            Assert.That(obj.HasError, Is.True);
            // An unknown uuid produces an error node whose text is the uuid plus " missing", with
            // the CouldntLoad image.
            Assert.That(obj.Text, Is.EqualTo("00000000-00000000-00000000-00000001 missing"));
            Assert.That(obj.ImageIndex, Is.EqualTo((int)ImageType.CouldntLoad));
        }

        [Test]
        public void SaveSplitsObjectContentIntoTheLocalFileAndReadsBack()
        {
            string lamp = s_lamp.ToString();
            Project prj = new Project { Location = Path.Combine(ObjectsFolder.Root, "Saved.hdkproj") };
            GroupNode group = new GroupNode("Props");
            ObjectNode obj = new ObjectNode(lamp) { Src = ObjectSrc(lamp) };
            ResourceNode resources = new ResourceNode();
            resources.Nodes.Add(new FileNode("build/objects/" + lamp + "/lamp.mdl"));
            obj.Nodes.Add(resources);
            group.Nodes.Add(obj);
            prj.Root.Nodes.Add(group);
            // A read-only group, which the save asserts below show is not written to either file.
            prj.Root.Nodes.Add(new GroupNode("Packages") { ReadOnly = true });

            new ProjectWriter().Save(prj);

            // The shared file keeps the group and object structure but not the resource file. The
            // local file holds the resource file but no groups.
            Assert.That(File.ReadAllText(prj.Location), Does.Not.Contain("lamp.mdl").And.Not.Contain("Packages"));
            Assert.That(File.ReadAllText(prj.LocationOfHdkProjLocal), Does.Contain("lamp.mdl").And.Not.Contain("Props"));
            Project read = new ProjectReader().Read(prj.Location);
            // After reading back, the tree counts five nodes in all.
            Assert.That(read.CountAllNodesInProject(), Is.EqualTo(5));
            // Asking for FileNode and ObjectNode finds two nodes: the lamp object and its lamp.mdl
            // file.
            Node[] files = new ProjectWalker().GetNodesOfTypes<FileNode, ObjectNode>(read.Root);
            Assert.That(files.Length, Is.EqualTo(2));
        }

        [Test]
        public void PathsConvertAgainstTheProjectRoot()
        {
            Project prj = new Project();
            // A Project with no Location still resolves relative paths against ObjectsFolder.Root.
            // ToRelativePath reverses the conversion.
            string abs = Project.ToAbsolutePath(prj, "Chapter Data/Scene.home");

            Assert.That(abs, Is.EqualTo(Path.Combine(ObjectsFolder.Root, "Chapter Data", "Scene.home")));
            Assert.That(Project.ToRelativePath(prj, abs), Is.EqualTo(Path.Combine("Chapter Data", "Scene.home")));
            // A null path passes through as null.
            Assert.That(Project.ToAbsolutePath(prj, null), Is.Null);
        }
    }
}
