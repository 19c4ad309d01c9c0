namespace Home.Object.Controls.Dialogs
{
    partial class ClothingCollectionDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelSpacerMid = new System.Windows.Forms.Label();
            this.clothingCollectionFacade1 = new Home.Object.Controls.Facade.ClothingCollectionFacade();
            this.clothingCollectionPreview1 = new Home.Object.Controls.Facade.ClothingCollectionPreview();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonOk.Location = new System.Drawing.Point(817, 20);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 31);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "Close";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonOk);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(10, 621);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5, 20, 0, 5);
            this.panel1.Size = new System.Drawing.Size(892, 56);
            this.panel1.TabIndex = 3;
            // 
            // labelSpacerMid
            // 
            this.labelSpacerMid.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelSpacerMid.Location = new System.Drawing.Point(498, 10);
            this.labelSpacerMid.Name = "labelSpacerMid";
            this.labelSpacerMid.Size = new System.Drawing.Size(43, 611);
            this.labelSpacerMid.TabIndex = 8;
            // 
            // clothingCollectionFacade1
            // 
            this.clothingCollectionFacade1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.clothingCollectionFacade1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.clothingCollectionFacade1.ClothingCollectionRig = "Rig not found";
            this.clothingCollectionFacade1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clothingCollectionFacade1.Location = new System.Drawing.Point(10, 10);
            this.clothingCollectionFacade1.Name = "clothingCollectionFacade1";
            this.clothingCollectionFacade1.Size = new System.Drawing.Size(488, 611);
            this.clothingCollectionFacade1.TabIndex = 0;
            // 
            // clothingCollectionPreview1
            // 
            this.clothingCollectionPreview1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.clothingCollectionPreview1.Dock = System.Windows.Forms.DockStyle.Right;
            this.clothingCollectionPreview1.Location = new System.Drawing.Point(541, 10);
            this.clothingCollectionPreview1.Name = "clothingCollectionPreview1";
            this.clothingCollectionPreview1.Size = new System.Drawing.Size(361, 611);
            this.clothingCollectionPreview1.TabIndex = 4;
            // 
            // ClothingCollectionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(912, 687);
            this.Controls.Add(this.clothingCollectionFacade1);
            this.Controls.Add(this.labelSpacerMid);
            this.Controls.Add(this.clothingCollectionPreview1);
            this.Controls.Add(this.panel1);
            this.Name = "ClothingCollectionDialog";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.ShowIcon = false;
            this.Text = "Edit Character Component Collection";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Panel panel1;
        private Home.Object.Controls.Facade.ClothingCollectionPreview clothingCollectionPreview1;
        private System.Windows.Forms.Label labelSpacerMid;
        private Home.Object.Controls.Facade.ClothingCollectionFacade clothingCollectionFacade1;
    }
}
