/*
 * Builds the model viewer's window and drives it by pushing state into the global Settings, which
 * the GL view draws from. Loading a model clears the view, textures and browser, loads the file,
 * and copies the resulting counts back into the scene grid. Loading a skeleton stops any running
 * springs. StartParticles builds particles and springs from the joints, and on each idle pass
 * Animate then copies their positions into the skeleton and redraws. Every property grid edit of
 * SceneInfo is pushed to Settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OpenTK;

namespace MdlViewer
{
    /// <summary>
    /// The viewer's main window: the file tree and the scene settings on the left, the 3D view and
    /// the log on the right, and the menus that load models and skeletons, open the texture and
    /// mesh browser and run the particle springs on the skeleton.
    /// </summary>
    public class MdlViewerForm : Form
    {
        /// <summary>
        /// Null until the first load of each kind; m_particlePhysics stays null until
        /// StartParticles.
        /// </summary>
        public ModelData m_modelData;
        public SkeletonData m_skeletonData;
        public ParticlePhysics m_particlePhysics;
        public TextureManager m_textureManager = new TextureManager();
        public SceneInfo m_sceneInfo = new SceneInfo();
        public GLView glView;

        private FileView m_fileView = new FileView();
        private PropertyGrid m_sceneGrid = new PropertyGrid();
        private TextBox m_log = new TextBox();
        private BrowserForm m_browserForm;

        public MdlViewerForm()
        {
            Text = "MdlViewer";
            ClientSize = new Size(1024, 720);
            // Set before ApplySceneInfo below pushes it into Settings.
            m_sceneInfo.backgroundColour = Color.DimGray;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open Model...", null, delegate { OpenFile("Models|*.mdl;*.xml;*.hem", LoadModel); });
            file.DropDownItems.Add("Open &Skeleton...", null, delegate { OpenFile("Skeletons|*.txt;*.*", LoadSkeleton); });
            file.DropDownItems.Add("E&xit", null, delegate { Close(); });
            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            view.DropDownItems.Add("&Browser...", null, delegate { ShowBrowser(); });
            view.DropDownItems.Add("&Particle Springs", null, delegate { StartParticles(); });
            menu.Items.Add(file);
            menu.Items.Add(view);

            // Created before ApplySceneInfo runs, because that method calls glView.InvalidateView.
            glView = new GLView();
            Settings.m_particlePhysics = m_particlePhysics;   // none until the springs start
            Settings.m_textureManager = m_textureManager;     // the materials load through it, the browser lists it
            Settings.TexFolderBase = FileView.HubRoot + "Build";
            glView.Dock = DockStyle.Fill;
            m_log.Multiline = true;
            m_log.ReadOnly = true;
            m_log.ScrollBars = ScrollBars.Vertical;
            m_log.Dock = DockStyle.Bottom;
            m_log.Height = 100;

            m_fileView.Dock = DockStyle.Fill;
            m_fileView.InitializeComponent();
            m_sceneGrid.Dock = DockStyle.Bottom;
            m_sceneGrid.Height = 300;
            m_sceneGrid.SelectedObject = m_sceneInfo;
            // Every grid edit reapplies all four switches and redraws.
            m_sceneGrid.PropertyValueChanged += delegate { ApplySceneInfo(); };
            ApplySceneInfo();

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            // In each panel the Fill control is added before the Bottom one, so the bottom one is
            // laid out first and the fill takes the rest.
            split.Panel1.Controls.Add(m_fileView);
            split.Panel1.Controls.Add(m_sceneGrid);
            split.Panel2.Controls.Add(glView);
            split.Panel2.Controls.Add(m_log);

            Controls.Add(split);
            split.SplitterDistance = 260;
            // The menu is added after the split, so it is docked along the top first and the split
            // fills the space below it.
            Controls.Add(menu);
            MainMenuStrip = menu;

            // After the view's own idle step of the springs (a timer would starve behind its redraws).
            Application.Idle += delegate { Animate(); };
        }

        /// <summary>
        /// The view (036's) draws from the global Settings: the scene switches go there.
        /// </summary>
        private void ApplySceneInfo()
        {
            Settings.lighting = m_sceneInfo.lighting;
            Settings.wireframe = m_sceneInfo.wireframe;
            Settings.uvSet = m_sceneInfo.uvSet;
            Settings.backgroundColour = m_sceneInfo.backgroundColour;
            glView.InvalidateView();
        }

        public void Log(string text)
        {
            // A multiline TextBox breaks lines only on CRLF, so each bare \n is converted.
            m_log.AppendText(text.Replace("\n", Environment.NewLine));
        }

        public void LoadModel(string filename)
        {
            // Cleared first, so the old model's content is gone even when the new load fails.
            glView.ClearContent();
            m_textureManager.ClearContent();
            if (m_browserForm != null)
                m_browserForm.ClearContent();

            m_modelData = ModelData.Load(filename);
            Settings.m_curPathname = filename;
            Settings.m_modelData = m_modelData;   // none: the view shows nothing and zeroes the counts
            // The counts below are read from Settings only after the view has refreshed for the
            // new model.
            glView.RefreshContent();
            m_sceneInfo.dataSize = (int)Settings.fileSize;
            m_sceneInfo.numMeshes = Settings.numMeshes;
            m_sceneInfo.numMaterials = Settings.numMaterials;
            m_sceneInfo.numTriangles = Settings.numTriangles;
            m_sceneInfo.numVertices = Settings.numVertices;
            if (m_browserForm != null)
                m_browserForm.RefreshContent();
            // Redraws the grid so the new counts show.
            m_sceneGrid.Refresh();
            Log((m_modelData == null ? "error: unable to load model " : "loaded ") + filename + "\n");
        }

        public void LoadSkeleton(string filename)
        {
            m_skeletonData = SkeletonData.Load(filename);
            // Any springs built from the previous skeleton stop here, since Animate returns while
            // this is null.
            m_particlePhysics = null;
            Settings.m_skeletonData = m_skeletonData;
            Settings.m_particlePhysics = null;
            // Skinning is switched on, and the meshes are rebuilt against the new joints before
            // the redraw.
            Settings.doSkinning = true;
            Log("loaded skeleton " + filename + " (" + m_skeletonData.m_joints.Count + " joints)\n");
            glView.UpdateMeshes();
            glView.InvalidateView();
        }

        /// <summary>
        /// Hangs the skeleton's joints on springs to their parents, the root pinned, and lets them
        /// fall under gravity.
        /// </summary>
        public void StartParticles()
        {
            if (m_skeletonData == null)
            {
                Log("error: load a skeleton first\n");
                return;
            }

            // For 4 joints: particles 0 to 3 and springs 1-p(1), 2-p(2), 3-p(3), where p is the
            // joint's parent index; joint 0 gets no spring.
            int count = m_skeletonData.m_joints.Count;
            Vector3[] particles = new Vector3[count];
            IntPair[] springs = new IntPair[count - 1];
            for (int i = 0; i < count; ++i)
            {
                // Row3 holds the joint's translation in OpenTK's matrix layout, so each particle
                // starts at its joint's position.
                particles[i] = m_skeletonData.m_joints[i].matrix.Row3.Xyz;
                if (i > 0)
                {
                    springs[i - 1].i0 = (uint)i;
                    springs[i - 1].i1 = m_skeletonData.m_joints[i].parent;
                }
            }

            m_particlePhysics = new ParticlePhysics();
            // The int array names the pinned particles: here only particle 0, the root.
            m_particlePhysics.Init(0.04f, new Vector3(0, -9.8f, 0), particles, springs, new int[] { 0 });
            Settings.m_particlePhysics = m_particlePhysics;   // the view steps and draws it when idle
        }

        private void Animate()
        {
            if (m_particlePhysics == null)
                return;
            // Particle positions go into the skeleton first, then the meshes are reskinned and the
            // view redrawn, once per idle pass.
            m_particlePhysics.ApplyTo(m_skeletonData);
            glView.UpdateMeshes();
            glView.InvalidateView();
        }

        private void ShowBrowser()
        {
            // A closed modeless form is disposed, so a new one is made after the user closes it.
            if (m_browserForm == null || m_browserForm.IsDisposed)
                m_browserForm = new BrowserForm();
            // The browser is owned by the main window; clearing and refreshing it picks up the
            // current model's textures.
            m_browserForm.Show(this);
            m_browserForm.ClearContent();
            m_browserForm.RefreshContent();
        }

        private void OpenFile(string filter, Action<string> load)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                // The loader runs only on OK, with the chosen full path; the dialog is disposed
                // afterwards.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    load(dialog.FileName);
            }
        }
    }
}
