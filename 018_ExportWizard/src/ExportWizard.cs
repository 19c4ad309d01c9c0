/*
 * Runs a Windows Forms wizard for editing a profile preset. The constructor processes the command
 * line into Options.Get, then sets up localisation, the pipeline set, look and feel and a static
 * export environment, and builds the profiles and presets cache that it hands to the main panel's
 * editor. The panel's Export button runs ProfileCreated, which completes, filters, fixes, sorts
 * and saves the preset. Its Cancel button runs ProfileCancelled. Both paths end in DoIpc, which
 * notifies the host asynchronously and closes the form.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ExportConfigRunner;
using SetLib;
using DccComms;

namespace ExportWizard
{
    public class ExportWizard : System.Windows.Forms.Form
    {
        private IProfilePresetEditor _profilePresetEditor;
        private PresetsCache _cache;
        private Profiles _profiles;        
        /// <summary>
        /// Static, so every instance shares it; the getter returns null until
        /// InitialiseExportEnvironment has run.
        /// </summary>
        private static ExportUtils.ExportEnvironment _ee;
        private DccComms.DccComms m_comms;
        private System.ComponentModel.IContainer components;
        private MainPanel mainPanel1;

        #region Constructor, disposer etc

        public static ExportUtils.ExportEnvironment ExportEnvironment
        {
            get
            {
                return _ee;
            }
        }
        
        /// <summary>
        /// Replaces the shared environment with four values copied from Options; the constructor
        /// calls it after ProcessCommandLine, so it reads options that already include the command
        /// line.
        /// </summary>
        public static void InitialiseExportEnvironment()
        {
            _ee = new ExportUtils.ExportEnvironment();
            _ee.ProjectRoot = Options.Get.ProjectRoot;
            _ee.SourceRel = Options.Get.SourceRel;
            _ee.SourceFile = Options.Get.SourceFile;
            _ee.SourceExt = Options.Get.SourceExt;
        }

        public ExportWizard(string[] args)
        {
            InitializeComponent();

            // Must come first, because every following setup step reads Options.Get.
            Options.Get.ProcessCommandLine(args);
            Localisation.Localiser.Init(Options.Get.LocalisationFilePath);
            PipelineSetClass.Init(Options.Get.PipelineFile);
            Utils.InitLookAndFeel(Options.Get.Dcc, Options.Get.HostWnd, this);
            InitialiseExportEnvironment();

            m_comms = DccComms.DccComms.Get( Options.Get.DccCommsId );

            _profiles = new Profiles(Options.Get.ExportWizardConfigFilePath);

			// Only an empty string falls back to "Env"; a null value is passed on unchanged.
			string profileDefaultToSearchFor = Options.Get.DefaultProfile;
			if (profileDefaultToSearchFor == "")
			{
				profileDefaultToSearchFor = "Env";
			}

            _cache = new PresetsCache(
                Options.Get.PresetDir,
                Options.Get.ProfilePresetFileIn,
                profileDefaultToSearchFor,
                "Low",
                _profiles
                );

            // Both cache passes run before InitGui, so the editor is built from the prepared
            // cache.
            _cache.EnsurePresetsExistForEachProfile(_cache, _profiles, PipelineSetClass.Get);
            _cache.ReplaceAddModifyObjectDataWithDefaults(_cache, _profiles, PipelineSetClass.Get, _ee);

            // If the panel does not implement IProfilePresetEditor, the cast yields null and the
            // next line throws.
            _profilePresetEditor = mainPanel1 as IProfilePresetEditor;
            _profilePresetEditor.InitGui(_profiles, _cache);
            _profilePresetEditor.GetCancelButton().Click += new EventHandler(ProfileCancelled);
            _profilePresetEditor.GetExportButton().Click += new EventHandler(ProfileCreated);
        }        

        private void ProfileCancelled(object sender, System.EventArgs e)
        {
            DoIpc(1);
        }

        private void ProfileCreated(object sender, System.EventArgs e)
        {
            ProfilePreset profilePreset = _profilePresetEditor.ProfilePreset;
            string profileName = _profilePresetEditor.ProfilePreset.ProfileName;
            Profile profile = _profiles.GetProfile(profileName);

            // Do first as auto-complete works better when pipelines are switched off.
            Completer.CompleteProfilePreset(profilePreset, _profiles);

            // After completion, the preset is reduced to pipelines of its profile and of the known
            // pipeline set, then fixed and sorted before saving.
            _profilePresetEditor.ProfilePreset.FilterOutPipelinesThatDontBelongToProfile(profile);
            _profilePresetEditor.ProfilePreset.FilterOutUnknownPipelines(PipelineSetClass.Get);
            _profilePresetEditor.ProfilePreset.FixPipelines();
            // Looks the profile up again by name rather than reusing the local profile.
            _profilePresetEditor.ProfilePreset.Sort(_profiles.GetProfile(profileName));
            _profilePresetEditor.ProfilePreset.SaveProfilePresetToFile(Options.Get.ProfilePresetFileOut);

            // The host is notified only after the save returns; if saving throws, DoIpc is never
            // reached.
            DoIpc(0);
        }

        /// <summary>
        /// Exit code 0 reports a confirmed export and 1 a cancelled one, sent as the flags
        /// (save settings, export) that DccCommsHelper sends: 1, 1 or 0, 0. The host is notified
        /// asynchronously, then the form closes.
        /// </summary>
        private void DoIpc(int iExitCode)
        {            
            // A zero host window handle means there is no host to bring to the front.
            if (((IntPtr)Options.Get.HostWnd).ToInt32() != 0)
            {
                SetForegroundWindow(Options.Get.HostWnd);
            }
            this.Hide();
            // Example: iExitCode 0 sends {1, 1}, while 1 or any other non-zero code sends {0, 0};
            // the form closes without waiting for the call.
            m_comms.CallAsync("HomeOnExportWizardComplete", new object[] { iExitCode == 0 ? 1 : 0, iExitCode == 0 ? 1 : 0 } );
            this.Close();
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Owned components are released only on an explicit dispose, not during finalisation.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportWizard));
            this.mainPanel1 = new MainPanel();
            this.SuspendLayout();
            // 
            // mainPanel1
            // 
            this.mainPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel1.Location = new System.Drawing.Point(0, 0);
            this.mainPanel1.Margin = new System.Windows.Forms.Padding(30);
            this.mainPanel1.Name = "mainPanel1";
            this.mainPanel1.Padding = new System.Windows.Forms.Padding(20);
            this.mainPanel1.Size = new System.Drawing.Size(603, 667);
            this.mainPanel1.TabIndex = 0;
            // 
            // ExportWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.ClientSize = new System.Drawing.Size(603, 667);
            this.Controls.Add(this.mainPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ExportWizard";
            this.Text = "Export Wizard";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
