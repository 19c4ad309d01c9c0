/*
 * Edits a float vector of 1 to 32 components as a grid of text boxes, four per row. Setting
 * VectorValue builds or reuses the grid through CreateGUI and writes each component with at most
 * three decimals; reading it parses the boxes back. Key filtering limits typing to number
 * characters, and validation refuses to leave a box whose text float.Parse rejects. Errors while
 * reading are written to OutDevice and yield null.
 */
namespace Pridaren.Controls
{
    using System;
    using System.Text;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Pridaren.Utilities;

    public class VectorEditor : UserControl
    {
        public VectorEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes the boxes and forgets the array, so the next CreateGUI builds a fresh grid.
        /// </summary>
        private void DestroyGUI()
        {
            this.SuspendLayout();
            Controls.Clear();
            this.ResumeLayout(false);
            cell = null;
        }

        /// <summary>
        /// Reuses the existing boxes, text included, when the dimension is unchanged. Boxes sit on
        /// a grid of 90-wide cells with 6-pixel gaps. Example: for dim 6 and a font height of 16,
        /// each box is 24 high; box 5 sits at x = 1*96+6 = 102 and y = 1*30+6 = 36. The control
        /// becomes 4*96+6 = 390 wide and, because 6 is not a multiple of 4, 2*30+6 = 66 high.
        /// </summary>
        private void CreateGUI(int dim)
        {
            if (dim < 1 || dim > MaxDim) {
                throw new Exception("Invalid vector dimension");
            }
            if(cell != null && cell.Length == dim) {
                return;
            }

            DestroyGUI();

            cell = new TextBox[dim];

            SuspendLayout();
            AutoSize = false;
            Margin  = new Padding(0, 0, 0, 0);
            Size containerSize = new Size(CELL_LEGTH, (int)Font.GetHeight()+8);
            int x;
            int y;
            for(int i = 0; i < cell.Length; ++i) {
                x = (i%COLUMN) * (containerSize.Width + CELL_SPACING) + CELL_SPACING;
                y = (i/COLUMN) * (containerSize.Height + CELL_SPACING) + CELL_SPACING;
                cell[i] = new TextBox();
                cell[i].Name = "cell" + i.ToString();
                cell[i].Font = Font;
                cell[i].MaxLength = 64;
                cell[i].Size = containerSize;
                cell[i].Margin = new Padding(CELL_PADDING);
                cell[i].Location = new Point(x,y);
                cell[i].ShortcutsEnabled = false;
                cell[i].TabIndex = i;
                cell[i].Text = "0";
                cell[i].WordWrap = false;
                cell[i].KeyPress += new KeyPressEventHandler(TxtKeyPress);
                cell[i].Validating += new CancelEventHandler(txtValidating);
                Controls.Add(cell[i]);
            }
            int w = (dim < COLUMN) ? dim*(containerSize.Width+CELL_SPACING)+CELL_SPACING : COLUMN*(containerSize.Width+CELL_SPACING) + CELL_SPACING;
            int h= (dim%COLUMN == 0) ? (dim/COLUMN)*(containerSize.Height+CELL_SPACING)+CELL_SPACING : ((dim/COLUMN)+1)*(containerSize.Height+CELL_SPACING)+CELL_SPACING;
            this.Size = new Size(w, h);

            ResumeLayout(false);
            PerformLayout();
        }

        public float[] VectorValue
        {
            get {
                try {
            // Without a grid the getter gives null rather than an empty array.
            if (cell == null || cell.Length == 0) {
                return null;
            }
                    float[] vector = new float[cell.Length];

                    for(int i = 0; i < cell.Length; ++i) {
                        // Blank boxes count as 0. A box that fails to parse makes the whole getter
                        // log the error and return null.
                        vector[i] = (cell[i].Text.Trim().Length == 0) ? 0 : float.Parse(cell[i].Text);
                    }
                    return vector;
                }
                catch(Exception ex) {
                    OutDevice.OutLine(MessageType.Error, ex.Message);
                    OutDevice.OutLine(MessageType.Info, ex.StackTrace);
                }
                return null;
            }

            set {
                // Null or empty input is ignored, keeping the current grid and its text.
                if (value == null || value.Length == 0) {
                    return;
                }
            CreateGUI(value.Length);
                for(int i = 0; i < value.Length; ++i) {
                    // The format keeps at most three decimals, so 1.23456 shows as 1.235 and reads
                    // back as 1.235 rather than the value that was set.
                    cell[i].Text = value[i].ToString(floatFormat);
                }
            }
        }

        /// <summary>
        /// Joins the components with a comma and three spaces, then cuts at the last comma to drop
        /// the trailing separator, so [1, 2.5] gives "1,   2.5". Returns null when there is no
        /// grid, and also on any failure, which is logged.
        /// </summary>
        public override string ToString()
        {
            if (cell == null || cell.Length == 0) {
                return null;
            }

            try {
                float[] vector = VectorValue;
                StringBuilder builder = new StringBuilder();
                foreach(float value in vector) {
                    builder.Append(value.ToString(floatFormat) + ",   ");
                }
                string text = builder.ToString();
                return text.Substring(0, text.LastIndexOf(','));
            }
            catch(Exception ex) {
                OutDevice.OutLine(MessageType.Error, ex.Message);
                OutDevice.OutLine(MessageType.Info, ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Swallows any character except backspace (character 8), digits, signs, the decimal point
        /// and e or E. This only narrows input: strings such as "1-e" still get through, and
        /// txtValidating rejects them.
        /// </summary>
        private void TxtKeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            e.Handled = (e.KeyChar != 8
                            && !Char.IsDigit(c)
                            && c != '+'
                            && c != '-'
                            && c != '.'
                            && (Char.ToLower(c) != 'e'));
        }

        /// <summary>
        /// An empty or blank box is reset to 0. Unparsable text cancels validation, which keeps
        /// focus in the box, and shows the parse error message.
        /// </summary>
        private void txtValidating(object sender, CancelEventArgs e)
        {
            string val = ((TextBox)sender).Text;
            val = val.Trim();

            if (val.Length == 0) {
                ((TextBox)sender).Text = "0";
                return;
            }

            try {
                float.Parse(val);
            }
            catch (Exception ex) {
                e.Cancel = true;
                MessageBox.Show(this, "Please enter a valid floating point number\n" + ex.Message);
            }
        }

        #region Align code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VectorEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0, 0, 8, 7);
            this.Name = "VectorEditor";
            this.Size = new System.Drawing.Size(73, 37);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Upper bound on the dimension, checked by CreateGUI.
        /// </summary>
        private const int MaxDim = 32;
        /// <summary>
        /// Boxes per row; also used to compute the control's width and number of rows.
        /// </summary>
        private const int COLUMN = 4;
        private const int CELL_SPACING = 6;
        private const int CELL_PADDING = 4;
        private const int CELL_LEGTH = 90;
        private const string floatFormat = "0.###";

        TextBox[] cell;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
