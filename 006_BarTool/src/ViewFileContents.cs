/*
 * Shows a byte array as a hex dump in a read-only monospaced text box. Setting FileData rebuilds
 * the whole text.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace BarTool
{
	/// <summary>The internal viewer: shows an entry's bytes as offset, hex and text columns.</summary>
	public class ViewFileContents : Form
	{
		private readonly TextBox m_Text;
		private byte[] m_FileData;

		public ViewFileContents()
		{
			Text = "File contents";
			ClientSize = new Size(640, 480);
			m_Text = new TextBox();
			m_Text.Multiline = true;
			m_Text.ReadOnly = true;
			m_Text.ScrollBars = ScrollBars.Both;
			m_Text.WordWrap = false;
			m_Text.Font = new Font(FontFamily.GenericMonospace, 9f);
			m_Text.Dock = DockStyle.Fill;
			Controls.Add(m_Text);
		}

		public byte[] FileData
		{
			get { return m_FileData; }
			set
			{
				m_FileData = value;
				var sb = new StringBuilder();
				for (int line = 0; line < value.Length; line += 16)
				{
					int count = Math.Min(16, value.Length - line);
					// A full row of 16 bytes is 47 hex characters plus one space, which fills the
					// 48-wide column. A short last row is padded to that width, so the text column
					// stays aligned; 20 bytes give a second row at 00000010 holding 4 bytes.
					sb.AppendFormat("{0:X8}  {1,-48} ", line, BitConverter.ToString(value, line, count).Replace('-', ' ') + " ");
					for (int i = line; i < line + count; i++)
						sb.Append(value[i] >= 32 && value[i] < 127 ? (char)value[i] : '.');
					sb.AppendLine();
				}
				m_Text.Text = sb.ToString();
			}
		}
	}
}
