// Example host of 055's project view: a window showing a .hdkproj's tree (TreeProjectView) with the real
// file system, processes, message box and save dialog (HostServices, Dialog).
//   HomeProjectViewExample <tools root> <project>.hdkproj
using System;
using System.IO;
using System.Windows.Forms;
using Home.Object;
using Home.Project;

namespace HomeProjectViewExample
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Home.Core.FileUtils.Primer.Initialise(args[0]);
            ObjectManager.Create();
            Home.Project.Project prj = new ProjectReader().Read(Path.GetFullPath(args[1]));
            HostServices host = new HostServices();
            Form form = new Form { Text = prj.Root.Text, Size = new System.Drawing.Size(600, 500) };
            form.Controls.Add(new TreeProjectView(prj, Path.Combine(Home.Core.PathUtils.GetProjectRoot(), "build") + "/")
                { Dock = DockStyle.Fill, File = host, MessageBox = host, Settings = host, Process = host, FileSaveDialog = new Dialog(new SaveFileDialog()) });
            Application.Run(form);
        }
    }
}
