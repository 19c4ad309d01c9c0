using System.Windows.Forms;

namespace Home.Editors.Interfaces
{
    /// <summary>
    /// Asks the user (MessageBox.Show in a host).
    /// </summary>
    public interface IMessageBox
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons);
    }
}
