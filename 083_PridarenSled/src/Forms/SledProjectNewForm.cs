/*
 * Collects a new project's name, folder and asset folder, plus whether to add existing scripts. On
 * OK it requires a name and a folder and creates both folders. Both folder properties return what
 * SledUtil.FixSlashes gives back, with a directory separator appended. An empty asset folder falls
 * back to the project folder.
 */
using System.IO;
using System.Windows.Forms;
using Pridaren.Sled.Util;

namespace Pridaren.Sled
{
    /// <summary>Asks for a new project's name, folder and asset folder.</summary>
    public class SledProjectNewForm : SledForm
    {
        private readonly TextBox m_name;
        private readonly TextBox m_projectDir;
        private readonly TextBox m_assetDir;
        private readonly CheckBox m_recursive;

        public SledProjectNewForm()
            : base("New Project", 460)
        {
            m_name = AddTextRow("Name:");
            m_projectDir = AddFolderRow("Project folder:");
            m_assetDir = AddFolderRow("Asset folder:");
            m_recursive = AddCheckRow("Add the scripts already in these folders");
            AddButtons(Accept);
        }

        public string ProjectName { get { return m_name.Text; } set { m_name.Text = value; } }

        /// <summary>The project's folder, ending in a separator.</summary>
        public string ProjectDirectory
        {
            get { return SledUtil.FixSlashes(m_projectDir.Text) + Path.DirectorySeparatorChar; }
            set { m_projectDir.Text = value; }
        }

        /// <summary>The asset folder, ending in a separator; the project's folder when left empty.</summary>
        public string ProjectAssetDirectory
        {
            // A blank or whitespace-only entry yields ProjectDirectory, so both properties then
            // return the same path.
            get { return m_assetDir.Text.Trim().Length == 0 ? ProjectDirectory : SledUtil.FixSlashes(m_assetDir.Text) + Path.DirectorySeparatorChar; }
            set { m_assetDir.Text = value; }
        }

        public bool RecursiveAdd { get { return m_recursive.Checked; } set { m_recursive.Checked = value; } }

        private bool Accept()
        {
            // Whitespace counts as empty. On failure a message is shown, nothing is created and
            // false is returned.
            if (m_name.Text.Trim().Length == 0 || m_projectDir.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "A project needs a name and a folder.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // Directory.CreateDirectory does nothing for a folder that exists, so calling it twice
            // for the same path is harmless.
            Directory.CreateDirectory(ProjectDirectory);
            Directory.CreateDirectory(ProjectAssetDirectory);
            return true;
        }
    }
}
