using System.IO;
using System.Windows.Forms;

namespace Home.Object.Controls
{
    /// <summary>Picks a file under a root folder and gives its path relative to that root (null when cancelled or outside it).</summary>
    public class RelativeFileDialog
    {
        public string ShowDialog(string root, string filter, string current, string title)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                dialog.Title = title;
                dialog.InitialDirectory = Path.GetDirectoryName(Path.Combine(root, current ?? ""));
                if (dialog.ShowDialog() != DialogResult.OK)
                    return null;
                string full = Path.GetFullPath(dialog.FileName).Replace('\\', '/');
                string top = Path.GetFullPath(root).Replace('\\', '/').TrimEnd('/') + "/";
                return full.StartsWith(top, System.StringComparison.InvariantCultureIgnoreCase) ? full.Substring(top.Length) : null;
            }
        }
    }
}
