using System.Windows.Forms;

namespace Home.Object.Search.Views
{
    /// <summary>
    /// The hint shown in the browser until the first search.
    /// </summary>
    public class HowToSearch : UserControl
    {
        public HowToSearch()
        {
            Label hint = new Label();
            hint.Dock = DockStyle.Fill;
            hint.Text = "Type a name, category or resource path below and press Search, or press Show All to list every object.";
            Controls.Add(hint);
        }
    }
}
