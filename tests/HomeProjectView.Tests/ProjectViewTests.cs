/*
 * Drives the tree project view inside a real, shown form over a small project built in memory.
 * Fakes stand in for process start, the message box and the save dialog, so launches are recorded
 * instead of run, every prompt answers OK and the zip goes to a fixed path. The lamp object and
 * the scene file are created once per fixture, while each test rebuilds the tree and form and
 * closes the form afterwards. Tests call the view's pv_ members directly, and set pv_SelectedNode
 * first wherever a command acts on the selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Home.BAR;
using Home.Object;
using Home.Project;
using HomeProjectViewExample;
using ICSharpCode.SharpZipLib.Zip;
using NUnit.Framework;

namespace Home.Tests
{
    using Project = Home.Project.Project;

    /// <summary>
    /// A project "Plaza" in the object model's test project: group Props holding the object Lamp
    /// (with its object.xml as a resource), group Other, a scene and a missing file.
    /// </summary>
    public class ProjectViewTests
    {

        /// <summary>
        /// Records each start request and returns null instead of a process; tests read Started to
        /// see what would have been launched and with which arguments.
        /// </summary>
        class FakeProcess : Home.Editors.Interfaces.IProcess
        {
            public List<ProcessStartInfo> Started = new List<ProcessStartInfo>();
            public Process Start(string fileName) { return Start(new ProcessStartInfo(fileName)); }
            public Process Start(string fileName, string arguments) { return Start(new ProcessStartInfo(fileName, arguments)); }
            public Process Start(ProcessStartInfo startInfo) { Started.Add(startInfo); return null; }
        }

        /// <summary>
        /// Answers OK to every prompt, so confirmations never wait on a user.
        /// </summary>
        class AnswerOk : Home.Editors.Interfaces.IMessageBox
        {
            public DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return DialogResult.OK; }
        }

        /// <summary>
        /// Never opens a window: it sets FileName to plaza.zip under ObjectsFolder.Top and reports
        /// OK, and the zip test then opens that same path.
        /// </summary>
        class ZipTo : Dialog
        {
            public ZipTo() : base(new SaveFileDialog()) { }
            public override DialogResult ShowDialog() { FileName = Path.Combine(ObjectsFolder.Top, "plaza.zip"); return DialogResult.OK; }
        }

        /// <summary>
        /// Static because it is set once in CreateLamp and then used by every test's tree.
        /// </summary>
        static Uuid s_lamp;
        TreeProjectView m_view;
        Form m_form;
        FakeProcess m_process;
        GroupNode m_props, m_other;
        ObjectNode m_lampNode;
        FileNode m_lampFile, m_missing;
        SceneNode m_scene;

        /// <summary>
        /// The build path ends in "/" and is passed to TreeProjectView as its build location.
        /// </summary>
        static string Build { get { return Path.Combine(ObjectsFolder.Root, "build") + "/"; } }
        /// <summary>
        /// The lamp's folder on disk, named by its Uuid, where its object.xml is written.
        /// </summary>
        static string LampFolder { get { return Path.Combine(ObjectsFolder.Objects, s_lamp.ToString()); } }

        [OneTimeSetUp]
        public void CreateLamp()
        {
            IObjectDef lamp = ObjectManager.Instance.CreateObject();
            lamp.Write();
            s_lamp = lamp.Uuid;
            // The scene has to exist on disk for the zip and load-scene tests to find it under the
            // project root.
            Directory.CreateDirectory(Path.Combine(ObjectsFolder.Root, "scenes"));
            File.WriteAllText(Path.Combine(ObjectsFolder.Root, "scenes/plaza.scene"), "<scene/>");
        }

        [SetUp]
        public void ShowView()
        {
            // This path is relative to the project root; the object node's Src and the resource
            // file node both use it, so they refer to the same file.
            string lampXml = "build/objects/" + s_lamp + "/object.xml";
            Project prj = new Project { Location = Path.Combine(ObjectsFolder.Root, "Plaza.hdkproj") };
            m_props = new GroupNode("Props");
            m_other = new GroupNode("Other");
            m_lampNode = new ObjectNode(s_lamp.ToString()) { Src = lampXml, Text = "Lamp" };
            ResourceNode resources = new ResourceNode { Uuid = s_lamp.ToString() };
            m_lampFile = new FileNode(lampXml) { Uuid = s_lamp.ToString() };
            m_scene = new SceneNode { Src = "scenes/plaza.scene", Text = "plaza.scene" };
            // No file named gone.txt is ever created, so this node is the missing file.
            m_missing = new FileNode("gone.txt");
            resources.Nodes.Add(m_lampFile);
            m_lampNode.Nodes.Add(resources);
            m_props.Nodes.Add(m_lampNode);
            // Resulting tree: Root holds Props, Other, the scene and the missing file; Props holds
            // Lamp, which holds a resources node holding the object.xml file node.
            prj.Root.Nodes.AddRange(new Node[] { m_props, m_other, m_scene, m_missing });

            HostServices host = new HostServices();
            m_process = new FakeProcess();
            // One HostServices object serves as both the view's File and Settings.
            m_view = new TreeProjectView(prj, Build) { Dock = DockStyle.Fill, File = host, MessageBox = new AnswerOk(), Settings = host, Process = m_process };
            m_form = new Form { ClientSize = new Size(300, 300) };
            m_form.Controls.Add(m_view);
            m_form.Show();
            // Expanding every node and pumping messages lays the nested lamp nodes out on screen,
            // giving Drop real Bounds to aim at.
            m_view.Tree.ExpandAll();
            Application.DoEvents();
        }

        [TearDown]
        public void CloseView()
        {
            m_form.Close();
        }

        /// <summary>
        /// Wraps the dragged node in a TreeNodeAdv and aims 2 pixels inside the target's top-left
        /// corner, converted to screen coordinates; for example, bounds at (10, 40) give client
        /// point (12, 42). It returns whatever the drop handler returns.
        /// </summary>
        bool Drop(Node dragged, Node target)
        {
            Point p = m_view.Tree.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));
            DataObject data = new DataObject(new[] { new TreeNodeAdv(dragged) });
            return m_view.pv_DragDrop(m_view.Tree, new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move));
        }

        [Test]
        public void DraggingMovesAnObjectToAGroupButNotAGroupIntoItsOwnObject()
        {
            // Dropping Props onto its own child Lamp must be refused, so Props stays directly
            // under Root.
            Drop(m_props, m_lampNode);
            Assert.That(m_props.Parent, Is.SameAs(m_view.Project.Root));

            // Lamp then moves out of Props and into Other.
            Drop(m_lampNode, m_other);
            Assert.That(m_lampNode.Parent, Is.SameAs(m_other));
        }

        [Test]
        public void SelectedMissingFileIsMarked()
        {
            m_view.pv_SelectedNode = m_missing;

            // With the missing file selected, CheckState reports false, and the node gets the
            // missing-object image plus a tooltip naming the file.
            Assert.That(m_view.CheckState(), Is.False);
            Assert.That(m_missing.ImageIndex, Is.EqualTo((int)Node.NodeType.MissingObject));
            Assert.That(m_missing.ToolTipText, Is.EqualTo("Missing File: gone.txt"));
        }

        [Test]
        public void ZipHoldsTheObjectTheSceneAndTheSavedProject()
        {
            m_view.FileSaveDialog = new ZipTo();
            // pv_Collect gathers the files beneath the root, and pv_CreateZip writes them to the
            // path chosen by ZipTo.
            List<string> files = m_view.pv_Collect(m_view.Project.Root);

            m_view.pv_CreateZip(files);

            using (ZipFile zip = new ZipFile(Path.Combine(ObjectsFolder.Top, "plaza.zip")))
            {
                List<string> names = zip.Cast<ZipEntry>().Select(e => e.Name).ToList();
                // SupersetOf allows extra entries, but the zip must hold the lamp's object.xml,
                // the scene and the project file itself.
                Assert.That(names, Is.SupersetOf(new[] { "build/objects/" + s_lamp + "/object.xml", "scenes/plaza.scene", "Plaza.hdkproj" }));
            }
        }

        [Test]
        public void PackageDiffersFromDiskAndTheDiffToolGetsBothFiles()
        {
            // Builds a staged copy of the build layout with a changed object.xml and packs it into
            // a .bar. It then zips only the .bar and .map files, as selected by the filter
            // pattern, into build/Packages under the lamp's uuid.
            string staged = Path.Combine(ObjectsFolder.Top, "staged");
            Directory.CreateDirectory(Path.Combine(staged, "build/objects", s_lamp.ToString()));
            File.WriteAllText(Path.Combine(staged, "build/objects", s_lamp.ToString(), "object.xml"), "<changed/>");
            BARArchive bar = new BARArchive(Path.Combine(staged, s_lamp + ".bar"), Path.Combine(staged, "build"));
            bar.BeginUpdate();
            bar.AddFile(Path.Combine(staged, "build/objects", s_lamp.ToString(), "object.xml"));
            bar.EndUpdate();
            bar.Save();
            Directory.CreateDirectory(Path.Combine(Build, "Packages"));
            new FastZip().CreateZip(Path.Combine(Build, "Packages", s_lamp + ".zip"), staged, false, @"\.(bar|map)$");

            // After PackageComplete, the lamp node has a "packages" child; diffing its first entry
            // against disk marks the lamp's object.xml as differing, because the packed copy holds
            // different text.
            m_view.PackageComplete();
            m_view.pv_SelectedNode = (Node)m_lampNode.GetNodeByName("packages").Nodes[0];
            m_view.pv_DiffAgainstDisk();
            Assert.That(m_lampFile.ImageIndex, Is.EqualTo((int)Node.NodeType.NodeDiff));

            string args = Path.Combine(ObjectsFolder.Top, "diff.args");
            // The shell's -c script writes its $0 and $1, which are filled from %1 and %2, into
            // diff.args, so the test sees both paths the view passed.
            m_view.Settings.DiffProgram = "/bin/sh";
            m_view.Settings.DiffParameters = "-c \"echo $0 $1 > " + args + "\" %1 %2";
            m_view.pv_SelectedNode = m_lampFile;
            m_view.pv_DiffTool();
            // The shell may still be running after pv_DiffTool returns, so the loop waits up to 50
            // × 100 ms = 5 s for the file to appear.
            for (int i = 0; i < 50 && !File.Exists(args); i++) Thread.Sleep(100);
            // One argument is the lamp's object.xml on disk, lower-cased; the other is the
            // relative build path of the packaged copy.
            Assert.That(File.ReadAllText(args), Does.Contain(Path.Combine(LampFolder, "object.xml").ToLower()).And.Contain("build/objects/" + s_lamp + "/object.xml"));
        }

        [Test]
        public void SceneOpensInTheSceneEditor()
        {
            m_view.pv_SelectedNode = m_scene;

            m_view.pv_LoadScene();

            // The fake process recorded the scene editor being started with the scene's full path
            // as its only argument.
            Assert.That(m_process.Started[0].FileName, Is.EqualTo("SceneEditor.exe"));
            Assert.That(m_process.Started[0].Arguments, Is.EqualTo(Path.Combine(ObjectsFolder.Root, "scenes/plaza.scene")));
        }

        [Test]
        public void OutOfDateTemplateIsFoundAndUpdated()
        {
            string file = Path.Combine(LampFolder, "object.xml");
            // The same legal-element removal as in the template tests, applied to the lamp on
            // disk, followed by a cache clear so the change is read back.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "<legal[^>]*?(/>|>[^<]*</legal>)", ""));
            ObjectManager.Instance.ClearCache();

            int changed;
            // The check returns true and counts exactly one changed object, which is flagged on
            // its node; UpdateTemplate with true then clears the mismatch.
            Assert.That(m_view.CheckObjectTemplatesAreUpToDate(out changed), Is.True);
            Assert.That(changed, Is.EqualTo(1));
            Assert.That(m_lampNode.TemplateMismatch, Is.True);
            Assert.That(m_view.UpdateTemplate(m_lampNode, true), Is.True);
            Assert.That(m_view.ObjectTemplateRequiresUpdate(m_lampNode), Is.False);
        }

        [Test]
        public void SelectingAnObjectFileDrivesTheBrowserAndTheViewer()
        {
            Uuid browsed = null;
            // Records the browser's selected uuid at the moment the event fires, not after the
            // selection call returns.
            m_view.EventBrowserSelectionChanged += (s, e) => browsed = m_view.m_objectBrowserControl.SelectedUuid;

            m_view.pv_SelectedNode = m_lampFile;

            Assert.That(browsed.ToString(), Is.EqualTo(s_lamp.ToString()));
            Assert.That(m_view.m_viewer.ViewedPath, Is.EqualTo(Path.Combine(LampFolder, "object.xml")));
        }

        [Test]
        public void SelectingAModelShowsItInTheModelView()
        {
            // quad.mdl from the test directory is copied into the lamp's folder and listed next to
            // object.xml in the lamp's resources.
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "quad.mdl"), Path.Combine(LampFolder, "lamp.mdl"), true);
            FileNode model = new FileNode("build/objects/" + s_lamp + "/lamp.mdl") { Uuid = s_lamp.ToString() };
            m_lampFile.Parent.Nodes.Add(model);

            m_view.pv_SelectedNode = model;

            var display = (Home.Editors.Viewer.Views.IDisplay)m_view.m_viewer.Controls[0];
            // The viewer loaded the quad's four vertices.
            Assert.That(global::Settings.numVertices, Is.EqualTo(4));
            // The model at the centre, the background at the rim.
            Bitmap shot = display.TakeScreenshot(new Size(40, 30));
            Assert.That(shot.GetPixel(20, 15).ToArgb(), Is.Not.EqualTo(shot.GetPixel(0, 0).ToArgb()));
        }
    }
}
