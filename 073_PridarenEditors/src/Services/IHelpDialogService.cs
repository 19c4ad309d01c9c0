/*
 * Declares one call that shows the Help/About box with a title, link and content.
 */
using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>Shows the Help/About box.</summary>
    public interface IHelpDialogService
    {
        void ShowHelpAbout(string title, string url, Control content);
    }
}
