/*
 * Shows output messages in a read-only monospaced rich text box, which Init docks in the bottom
 * area of the control host when there is one. Out and Clear may be called from any thread: off the
 * UI thread they post themselves to it with BeginInvoke and return at once, so the text appears a
 * little later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;

namespace Pridaren.Editors.Host
{
    /// <summary>
    /// The Output window, docked at the bottom: a read-only text box where messages are added,
    /// errors in red and warnings in orange. It may be written from any thread.
    /// </summary>
    public class OutputService : PluginBase, IOutputService
    {
        public OutputService()
        {
            m_textBox = new RichTextBox { Name = "Output", Text = "", ReadOnly = true, BackColor = SystemColors.Window, Font = new Font(FontFamily.GenericMonospace, 9f) };
        }

        protected override bool Init(PluginDictionary plugins)
        {
            IControlHostService host = plugins.TryGetPlugin<IControlHostService>();
            if (host != null)
                host.RegisterControl(m_textBox, StandardControlGroup.Bottom, null);
            return base.Init(plugins);
        }

        public void Out(MessageType type, string text)
        {
            if (m_textBox.InvokeRequired)
            {
                m_textBox.BeginInvoke(new Action(() => Out(type, text)));
                return;
            }
            // The caret moves to the end before the colour is set, so the colour applies only to
            // the appended text and earlier text keeps its own.
            m_textBox.SelectionStart = m_textBox.TextLength;
            m_textBox.SelectionColor = ColorOf(type);
            m_textBox.AppendText(text);
            m_textBox.ScrollToCaret();
        }

        public void Clear()
        {
            if (m_textBox.InvokeRequired)
                m_textBox.BeginInvoke(new Action(Clear));
            else
                m_textBox.Clear();
        }

        private static Color ColorOf(MessageType type)
        {
            switch (type)
            {
                // All the error kinds show in red, the warning kinds in dark orange, and the rest
                // in the normal window text colour.
                case MessageType.Error:
                case MessageType.GuiError:
                case MessageType.kError:
                case MessageType.ERR:
                    return Color.Red;
                case MessageType.Warning:
                case MessageType.kWarning:
                    return Color.DarkOrange;
                default:
                    return SystemColors.WindowText;
            }
        }

        private readonly RichTextBox m_textBox;
    }
}
