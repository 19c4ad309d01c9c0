using System.Windows.Forms;

namespace Home.Editors
{
    /// <summary>
    /// A small window with a progress bar and a line of text, shown from Start to Stop while the
    /// caller works on the same thread; each change is painted at once.
    /// </summary>
    public class ProgressBarFormWrapper
    {
        private readonly Form m_form = new Form();
        private readonly ProgressBar m_bar = new ProgressBar();
        private readonly Label m_description = new Label();

        public ProgressBarFormWrapper()
        {
            m_form.FormBorderStyle = FormBorderStyle.FixedDialog;
            m_form.StartPosition = FormStartPosition.CenterScreen;
            m_form.ClientSize = new System.Drawing.Size(400, 60);
            m_form.ControlBox = false;
            m_bar.SetBounds(10, 10, 380, 20);
            m_description.SetBounds(10, 35, 380, 20);
            m_form.Controls.Add(m_bar);
            m_form.Controls.Add(m_description);
        }

        public string Title { get { return m_form.Text; } set { m_form.Text = value; } }

        public int Minimum { get { return m_bar.Minimum; } set { m_bar.Minimum = value; } }

        public int Maximum { get { return m_bar.Maximum; } set { m_bar.Maximum = value; } }

        public int Value
        {
            get { return m_bar.Value; }
            set { m_bar.Value = value; m_form.Refresh(); }
        }

        public string Description
        {
            get { return m_description.Text; }
            set { m_description.Text = value; m_form.Refresh(); }
        }

        public void Start()
        {
            m_form.Show();
            m_form.Refresh();
        }

        public void Stop()
        {
            m_form.Close();
        }
    }
}
