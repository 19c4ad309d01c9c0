/*
 * Shows one slot as a row, with a bold slot label on the left and the item name filling the rest.
 * SlotId is kept only as data for callers and is never displayed. Each change to the name text
 * enables the row only when the name is non-empty, so empty slots appear disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Home.Object.Controls.Facade
{
    public class ClothingSlotView : UserControl
    {
        /// <summary>
        /// Plain storage; nothing in this control reads it.
        /// </summary>
        string m_slotId;

        public string SlotId
        {
            get
            {
                return m_slotId;
            }
            set
            {
                m_slotId = value;
            }
        }

        public string SlotDisplayName
        {
            get
            {
                return labelSlot.Text;
            }
            set
            {
                labelSlot.Text = value;
            }
        }

        public string ItemName
        {
            get
            {
                return labelName.Text;
            }
            set
            {
                labelName.Text = value;
            }
        }
        public ClothingSlotView()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent, so the row stays enabled until
            // ItemName is first changed.
            labelName.TextChanged += new EventHandler(labelName_TextChanged);
        }

        void labelName_TextChanged(object sender, EventArgs e)
        {
            // An empty or null name disables the whole row, including its labels.
            bool gotValue = !String.IsNullOrEmpty(labelName.Text);
            this.Enabled = gotValue;
        }

        private IContainer components = null;
        private Label labelSlot;
        private Label labelName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelSlot = new Label();
            this.labelName = new Label();
            this.SuspendLayout();
            // 
            // labelSlot
            // 
            this.labelSlot.AutoEllipsis = true;
            this.labelSlot.Dock = DockStyle.Left;
            this.labelSlot.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.labelSlot.Location = new Point(0, 0);
            this.labelSlot.Name = "labelSlot";
            this.labelSlot.Size = new Size(113, 15);
            this.labelSlot.TabIndex = 0;
            this.labelSlot.Text = "Jewelry Left Ear";
            this.labelSlot.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelName
            // 
            this.labelName.AutoEllipsis = true;
            this.labelName.Dock = DockStyle.Fill;
            this.labelName.Location = new Point(113, 0);
            this.labelName.Name = "labelName";
            this.labelName.Size = new Size(87, 15);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "Dressy";
            this.labelName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ClothingSlotView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelSlot);
            this.MaximumSize = new Size(400, 16);
            this.MinimumSize = new Size(200, 16);
            this.Name = "ClothingSlotView";
            this.Padding = new Padding(0, 0, 0, 1);
            this.Size = new Size(200, 16);
            this.ResumeLayout(false);
        }
    }
}
