/*
 * The TTY output window. A RichTextBox in the bottom control group shows each line in its own text
 * and background colours. The service's constructor registers it with the static SledTTYDevice.
 * Calls made before that registration go to the general output as debugging-TTY messages instead.
 * Calls from other threads are passed to the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Utilities;

namespace Pridaren.Sled.Shared
{
    /// <summary>The TTY window: the lines the debug target prints, in the colours filters give them.</summary>
    public class SledTTYService : PluginBase
    {
        private readonly RichTextBox m_textBox = new RichTextBox { Name = "TTY", Text = "TTY", ReadOnly = true, BackColor = SystemColors.Window, Font = new Font(FontFamily.GenericMonospace, 9f) };

        public SledTTYService()
        {
            // From now on, every SledTTYDevice.Out call reaches this window.
            SledTTYDevice.Set(this);
        }

        public Control Control { get { return m_textBox; } }

        protected override bool Init(PluginDictionary plugins)
        {
            IControlHostService host = plugins.TryGetPlugin<IControlHostService>();
            if (host != null)
                host.RegisterControl(m_textBox, StandardControlGroup.Bottom, null);
            m_textBox.Clear();
            return base.Init(plugins);
        }

        public void Out(string text, Color textColor, Color backgroundColor)
        {
            if (m_textBox.InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once. The text
                // appears later, in queue order.
                m_textBox.BeginInvoke(new Action(() => Out(text, textColor, backgroundColor)));
                return;
            }
            // Moving the caret to the end makes the colours apply to the appended text only.
            m_textBox.SelectionStart = m_textBox.TextLength;
            m_textBox.SelectionColor = textColor;
            m_textBox.SelectionBackColor = backgroundColor;
            // Adds a newline unless the text already ends with "\n". So "hello" becomes "hello"
            // plus Environment.NewLine.
            m_textBox.AppendText(text.EndsWith("\n") ? text : text + Environment.NewLine);
            m_textBox.ScrollToCaret();
        }

        public void Clear()
        {
            m_textBox.Clear();
        }
    }

    /// <summary>Writes to the TTY window once there is one, else to the output.</summary>
    public static class SledTTYDevice
    {
        /// <summary>
        /// Null until a SledTTYService is constructed.
        /// </summary>
        private static SledTTYService s_service;

        public static void Set(SledTTYService service)
        {
            s_service = service;
        }

        public static void Out(string text, Color textColor, Color backgroundColor)
        {
            if (s_service != null)
                s_service.Out(text, textColor, backgroundColor);
            else
                OutDevice.OutLine(MessageType.DebuggingTTYMessage, text);
        }

        public static void Out(MessageType type, string text)
        {
            // GuiError and Error print red; every other type uses the window's text colour. The
            // background is always the window colour.
            Out(text, type == MessageType.GuiError || type == MessageType.Error ? Color.Red : SystemColors.WindowText, SystemColors.Window);
        }
    }
}
