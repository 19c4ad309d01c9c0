namespace HomeExporter
{
    partial class ProgressForm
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Panel panel1;
            System.Windows.Forms.Panel panel2;
            System.Windows.Forms.StatusStrip m_statusStrip;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.m_closeButton = new System.Windows.Forms.Button();
            this.m_version = new System.Windows.Forms.Label();
            this.m_logo = new System.Windows.Forms.PictureBox();
            this.panel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_progressLabel = new System.Windows.Forms.Label();
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            this.m_batch = new System.Windows.Forms.ProgressBar();
            this.m_statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_statusTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_worker = new System.ComponentModel.BackgroundWorker();
            this.m_timer = new System.Windows.Forms.Timer(this.components);
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.m_treeControl = new Logger.TreeLog();
            panel1 = new System.Windows.Forms.Panel();
            panel2 = new System.Windows.Forms.Panel();
            m_statusStrip = new System.Windows.Forms.StatusStrip();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_logo)).BeginInit();
            panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            m_statusStrip.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(this.m_closeButton);
            panel1.Controls.Add(this.m_version);
            panel1.Controls.Add(this.m_logo);
            panel1.Dock = System.Windows.Forms.DockStyle.Right;
            panel1.Location = new System.Drawing.Point(428, 0);
            panel1.Name = "panel1";
            panel1.Padding = new System.Windows.Forms.Padding(12);
            panel1.Size = new System.Drawing.Size(93, 133);
            panel1.TabIndex = 7;
            // 
            // m_closeButton
            // 
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_closeButton.Location = new System.Drawing.Point(17, 95);
            this.m_closeButton.Name = "m_closeButton";
            this.m_closeButton.Size = new System.Drawing.Size(64, 23);
            this.m_closeButton.TabIndex = 3;
            this.m_closeButton.Text = "&Cancel";
            this.m_closeButton.UseVisualStyleBackColor = true;
            this.m_closeButton.Click += new System.EventHandler(this.CloseButtonClick);
            // 
            // m_version
            // 
            this.m_version.AutoSize = true;
            this.m_version.Location = new System.Drawing.Point(27, 79);
            this.m_version.Name = "m_version";
            this.m_version.Size = new System.Drawing.Size(40, 13);
            this.m_version.TabIndex = 4;
            this.m_version.Text = "0.0.0.0";
            // 
            // m_logo
            // 
            this.m_logo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.m_logo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_logo.Image = global::HomeExporter.Properties.Resources.home_rotate;
            this.m_logo.Location = new System.Drawing.Point(17, 12);
            this.m_logo.Name = "m_logo";
            this.m_logo.Size = new System.Drawing.Size(64, 64);
            this.m_logo.TabIndex = 1;
            this.m_logo.TabStop = false;
            // 
            // panel2
            // 
            panel2.Controls.Add(this.panel3);
            panel2.Controls.Add(panel1);
            panel2.Dock = System.Windows.Forms.DockStyle.Top;
            panel2.Location = new System.Drawing.Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(521, 133);
            panel2.TabIndex = 8;
            // 
            // panel3
            // 
            this.panel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel3.Controls.Add(this.m_progressLabel);
            this.panel3.Controls.Add(this.m_progressBar);
            this.panel3.Controls.Add(this.m_batch);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(12);
            this.panel3.Size = new System.Drawing.Size(428, 63);
            this.panel3.TabIndex = 8;
            // 
            // m_progressLabel
            // 
            this.m_progressLabel.Location = new System.Drawing.Point(15, 12);
            this.m_progressLabel.Name = "m_progressLabel";
            this.m_progressLabel.Padding = new System.Windows.Forms.Padding(5);
            this.m_progressLabel.Size = new System.Drawing.Size(404, 23);
            this.m_progressLabel.TabIndex = 2;
            this.m_progressLabel.Text = "Exporting...";
            this.m_progressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_progressBar
            // 
            this.m_progressBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_progressBar.Location = new System.Drawing.Point(15, 38);
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(404, 23);
            this.m_progressBar.Step = 1;
            this.m_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.m_progressBar.TabIndex = 0;
            // 
            // m_batch
            // 
            this.m_batch.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_batch.Location = new System.Drawing.Point(15, 67);
            this.m_batch.Name = "m_batch";
            this.m_batch.Size = new System.Drawing.Size(404, 23);
            this.m_batch.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.m_batch.TabIndex = 5;
            this.m_batch.Visible = false;
            // 
            // m_statusStrip
            // 
            m_statusStrip.Dock = System.Windows.Forms.DockStyle.None;
            m_statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_statusLabel,
            this.m_statusTime});
            m_statusStrip.Location = new System.Drawing.Point(0, 0);
            m_statusStrip.Name = "m_statusStrip";
            m_statusStrip.Size = new System.Drawing.Size(521, 22);
            m_statusStrip.TabIndex = 10;
            m_statusStrip.Text = "StatusStrip";
            // 
            // m_statusLabel
            // 
            this.m_statusLabel.Name = "m_statusLabel";
            this.m_statusLabel.Size = new System.Drawing.Size(467, 17);
            this.m_statusLabel.Spring = true;
            this.m_statusLabel.Text = "Exporting...";
            this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_statusTime
            // 
            this.m_statusTime.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.m_statusTime.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.m_statusTime.Name = "m_statusTime";
            this.m_statusTime.Size = new System.Drawing.Size(39, 17);
            this.m_statusTime.Text = "00:00";
            this.m_statusTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_worker
            // 
            this.m_worker.WorkerReportsProgress = true;
            this.m_worker.WorkerSupportsCancellation = true;
            this.m_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.WorkerRunWorkerCompleted);
            // 
            // m_timer
            // 
            this.m_timer.Enabled = true;
            this.m_timer.Interval = 250;
            this.m_timer.Tick += new System.EventHandler(this.TimerTickHandler);
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(m_statusStrip);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.m_treeControl);
            this.toolStripContainer1.ContentPanel.Controls.Add(panel2);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(521, 271);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(521, 293);
            this.toolStripContainer1.TabIndex = 11;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanelVisible = false;
            // 
            // m_treeControl
            // 
            this.m_treeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_treeControl.ImageIndex = 0;
            this.m_treeControl.Location = new System.Drawing.Point(0, 133);
            this.m_treeControl.Name = "m_treeControl";
            this.m_treeControl.SelectedImageIndex = 0;
            this.m_treeControl.Size = new System.Drawing.Size(521, 138);
            this.m_treeControl.TabIndex = 9;
            // 
            // ProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.m_closeButton;
            this.ClientSize = new System.Drawing.Size(521, 293);
            this.Controls.Add(this.toolStripContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(416, 320);
            this.Name = "ProgressForm";
            this.Text = "Home Exporter ";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_logo)).EndInit();
            panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            m_statusStrip.ResumeLayout(false);
            m_statusStrip.PerformLayout();
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox m_logo;
        private System.Windows.Forms.ProgressBar m_progressBar;
        private System.Windows.Forms.Label m_progressLabel;
        private System.ComponentModel.BackgroundWorker m_worker;
        private System.Windows.Forms.Button m_closeButton;
        private System.Windows.Forms.ProgressBar m_batch;
        private System.Windows.Forms.FlowLayoutPanel panel3;
        private Logger.TreeLog m_treeControl;
        private System.Windows.Forms.ToolStripStatusLabel m_statusLabel;
        private System.Windows.Forms.ToolStripStatusLabel m_statusTime;
        private System.Windows.Forms.Timer m_timer;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.Label m_version;
    }
}
