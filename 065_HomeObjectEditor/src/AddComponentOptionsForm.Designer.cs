namespace Home.ObjectEditor
{
    partial class AddComponentOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonArcade = new System.Windows.Forms.RadioButton();
            this.radioButtonMini = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 12, 9 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 343, 13 );
            this.label1.TabIndex = 0;
            this.label1.Text = "Do you want to add an arcade game spawner or a mini game spawner?";
            // 
            // radioButtonArcade
            // 
            this.radioButtonArcade.AutoSize = true;
            this.radioButtonArcade.Checked = true;
            this.radioButtonArcade.Location = new System.Drawing.Point( 15, 34 );
            this.radioButtonArcade.Name = "radioButtonArcade";
            this.radioButtonArcade.Size = new System.Drawing.Size( 90, 17 );
            this.radioButtonArcade.TabIndex = 1;
            this.radioButtonArcade.TabStop = true;
            this.radioButtonArcade.Text = "Arcade Game";
            this.radioButtonArcade.UseVisualStyleBackColor = true;
            // 
            // radioButtonMini
            // 
            this.radioButtonMini.AutoSize = true;
            this.radioButtonMini.Location = new System.Drawing.Point( 15, 55 );
            this.radioButtonMini.Name = "radioButtonMini";
            this.radioButtonMini.Size = new System.Drawing.Size( 75, 17 );
            this.radioButtonMini.TabIndex = 2;
            this.radioButtonMini.Text = "Mini Game";
            this.radioButtonMini.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point( 280, 82 );
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size( 75, 23 );
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler( this.buttonOK_Click );
            // 
            // AddComponentOptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 364, 113 );
            this.ControlBox = false;
            this.Controls.Add( this.buttonOK );
            this.Controls.Add( this.radioButtonMini );
            this.Controls.Add( this.radioButtonArcade );
            this.Controls.Add( this.label1 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AddComponentOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Component Options";
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonArcade;
        private System.Windows.Forms.RadioButton radioButtonMini;
        private System.Windows.Forms.Button buttonOK;
    }
}
