using System.Windows.Forms;

namespace Pridaren.Sled
{
    /// <summary>Edits a breakpoint's condition and whether it is used.</summary>
    public class SledBreakpointConditionForm : SledForm
    {
        private readonly TextBox m_condition;
        private readonly CheckBox m_enabled;

        public SledBreakpointConditionForm()
            : base("Breakpoint Condition", 400)
        {
            m_condition = AddTextRow("Condition:");
            m_enabled = AddCheckRow("Break only when the condition is true");
            // The box starts checked, so a new condition is used unless it is turned off.
            m_enabled.Checked = true;
            AddButtons(null);
        }

        public string Condition { get { return m_condition.Text; } set { m_condition.Text = value; } }
        public bool ConditionEnabled { get { return m_enabled.Checked; } set { m_enabled.Checked = value; } }
    }
}
