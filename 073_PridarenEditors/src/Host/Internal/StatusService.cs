/*
 * Adds a message label, a progress bar and a Cancel button to the status strip, all hidden until
 * BeginProgress shows them and EndProgress hides them again. AddText appends further labels and
 * returns a wrapper that sets only that label's text. Pressing Cancel hides the progress items
 * before it raises ProgressCancelled.
 */
using System;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host.Internal
{
    /// <summary>The status bar: text fields, and a progress bar the user may cancel.</summary>
    public class StatusService : PluginBase, IStatusService
    {
        public StatusService(StatusStrip statusStrip)
        {
            m_statusStrip = statusStrip;
            m_message = new ToolStripStatusLabel { Visible = false };
            m_progress = new ToolStripProgressBar { Visible = false };
            m_cancel = new ToolStripButton("Cancel") { Visible = false };
            m_cancel.Click += cancel_Click;
            m_statusStrip.Items.AddRange(new ToolStripItem[] { m_message, m_progress, m_cancel });
        }

        public event EventHandler ProgressCancelled;

        public IStatusText AddText(int width)
        {
            var label = new ToolStripStatusLabel { TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
            // A positive width gives a fixed-size label, while zero or less makes the label spring
            // to fill the space left on the strip.
            if (width > 0)
            {
                label.AutoSize = false;
                label.Width = width;
            }
            else
            {
                label.Spring = true;
            }
            // Text fields go after the progress items, which the constructor added first.
            m_statusStrip.Items.Add(label);
            return new StatusText(label);
        }

        public void BeginProgress(string message, long total, bool canCancel)
        {
            m_message.Text = message;
            // The maximum is clamped to between 1 and int.MaxValue: a total of 0 gives 1, and a
            // total of 5,000,000,000 gives int.MaxValue.
            m_progress.Maximum = (int)Math.Min(int.MaxValue, Math.Max(1, total));
            m_progress.Value = 0;
            m_message.Visible = m_progress.Visible = true;
            m_cancel.Visible = canCancel;
        }

        public void EndProgress()
        {
            m_message.Visible = m_progress.Visible = m_cancel.Visible = false;
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            EndProgress();
            // The handler is copied so that a subscriber leaving between the check and the call
            // cannot cause a call on null.
            var handler = ProgressCancelled;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private class StatusText : IStatusText
        {
            public StatusText(ToolStripStatusLabel label) { m_label = label; }

            public string Text { get { return m_label.Text; } set { m_label.Text = value; } }

            private readonly ToolStripStatusLabel m_label;
        }

        private readonly StatusStrip m_statusStrip;
        private readonly ToolStripStatusLabel m_message;
        private readonly ToolStripProgressBar m_progress;
        private readonly ToolStripButton m_cancel;
    }
}
