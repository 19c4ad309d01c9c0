/*
 * A fixed-size dialog with two check boxes, set from the caller's current settings and read back
 * through two getters. The getters read the boxes when they are called, so they report what is
 * ticked whether or not OK was pressed.
 */
using System.Windows.Forms;

namespace Home.ObjectEditor
{
    /// <summary>The options of Preview on Target: Lua debugging, and whether the target is a testkit.</summary>
    public class LaunchOptionsForm : Form
    {
        /// <summary>
        /// Kept as fields, placed at fixed coordinates, so the getters below can read them after
        /// the dialog has been shown.
        /// </summary>
        private readonly CheckBox m_luaDebugging = new CheckBox { Left = 12, Top = 12, Width = 260 };
        private readonly CheckBox m_testkit = new CheckBox { Left = 12, Top = 40, Width = 260 };

        public LaunchOptionsForm(bool enableLuaDebugging, bool runOnTestkit)
        {
            Text = ApplicationLocalisation.Instance.GetPhrase("LaunchOptions");
            ClientSize = new System.Drawing.Size(284, 106);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            m_luaDebugging.Text = ApplicationLocalisation.Instance.GetPhrase("EnableLuaDebugging");
            m_testkit.Text = ApplicationLocalisation.Instance.GetPhrase("RunOnTestkit");
            m_luaDebugging.Checked = enableLuaDebugging;
            m_testkit.Checked = runOnTestkit;
            // OK carries DialogResult.OK, so clicking it closes a modal dialog with that result
            // without a click handler; AcceptButton lets Enter do the same.
            Button ok = new Button { Text = ApplicationLocalisation.Instance.GetPhrase("OK"), DialogResult = DialogResult.OK, Left = 197, Top = 72 };
            Controls.Add(m_luaDebugging);
            Controls.Add(m_testkit);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public bool EnableLuaDebugging
        {
            get { return m_luaDebugging.Checked; }
        }

        public bool RunOnTestkit
        {
            get { return m_testkit.Checked; }
        }
    }
}
