using System;
using System.Windows.Forms;

namespace Home.Object.Controls
{
    public class EllipsisTextBox : TextBox
    {
        /// <summary>
        /// Private variable used to store original string
        /// </summary>
        private string m_wholeText = string.Empty;
        /// <summary>
        /// Overridden attribute "text" to calculate ellipsis whenever text is changed
        /// </summary>
        public override string Text
        {
            get
            {
                // Returns the shortened text, not the full original.
                return base.Text;
            }
            set
            {
                this.m_wholeText = value;
                base.Text = CalculateEllipsis(m_wholeText);
            }
        }
        /// <summary>
        /// whenever text box is resized, we also resize ellipsis
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Reassigning the full text recalculates the ellipsis for the new size.
            this.Text = m_wholeText;
        }
        /// <summary>
        /// Calculate ellipsis by letting the text renderer shorten a copy of the string in place
        /// </summary>
        /// <param name="originalString"></param>
        /// <returns></returns>
        private string CalculateEllipsis(string originalString)
        {
            // The renderer writes the shortened text into the string it is given, so a copy keeps
            // m_wholeText intact. A null value throws here.
            string beepText = string.Copy(originalString);
            TextRenderer.MeasureText(beepText,this.Font, this.Size, TextFormatFlags.EndEllipsis | TextFormatFlags.ModifyString);
            // The string keeps its length, so the shortened text ends at the first '\0'.
            string[] splittedText = beepText.Split(new char[] { '\0' });
            return splittedText[0];
        }
    }
}
