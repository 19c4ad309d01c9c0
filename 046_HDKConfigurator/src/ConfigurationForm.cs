using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Home.Editors.PropertyGridUtils;

namespace HDKConfigurator
{
	/// <summary>
	/// The HDK Configurator dialog: the settings of HdkCfg in a localised property grid. OK copies
	/// the project template into the chosen project path (when asked to) and saves the config back
	/// to HdkSource; Cancel leaves the file as it was.
	/// </summary>
	public class ConfigurationForm : Form
	{
		private HDKConfiguration _hdkCfg;
		private string _hdkSource;

		private PropertyGrid _grid = new PropertyGrid();
		private ProgressBar _progressBar = new ProgressBar();
		private Label _copyingLabel = new Label();
		private Button _okButton = new Button();
		private Button _cancelButton = new Button();
		private System.Windows.Forms.Timer _applyTimer = new System.Windows.Forms.Timer();
		private ArbitaryProgress _progress;

		public ConfigurationForm()
		{
			InitializeComponent();
		}

		public HDKConfiguration HdkCfg
		{
			get { return _hdkCfg; }
			set
			{
				_hdkCfg = value;
				_grid.SelectedObject = new LocalisedObject( value, new SimplePropDescLocaliser( "HDKConfigurator", "ConfigurationForm" ) );
			}
		}

		/// <summary>
		/// The config file that OK writes HdkCfg to.
		/// </summary>
		public string HdkSource
		{
			get { return _hdkSource; }
			set { _hdkSource = value; }
		}

		private void InitializeComponent()
		{
			Text = "HDK Configurator";
			ClientSize = new System.Drawing.Size( 460, 300 );
			_grid.SetBounds( 8, 8, 444, 200 );
			_grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_grid.ToolbarVisible = false;
			_copyingLabel.SetBounds( 8, 214, 444, 18 );
			_copyingLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_progressBar.SetBounds( 8, 234, 444, 18 );
			_progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_progressBar.Step = 5;
			_okButton.SetBounds( 296, 264, 75, 25 );
			_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_okButton.Text = "OK";
			_okButton.Click += new EventHandler( okButton_Click );
			_cancelButton.SetBounds( 377, 264, 75, 25 );
			_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_applyTimer.Interval = 100;
			_applyTimer.Tick += new EventHandler( applyTimer_Tick );
			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			Controls.AddRange( new Control[] { _grid, _copyingLabel, _progressBar, _okButton, _cancelButton } );
		}

		private void okButton_Click( object sender, EventArgs e )
		{
			if( !_hdkCfg.CopyFilesToProjectPath )
			{
				SaveAndClose();
				return;
			}

			// The copy runs on its own thread, so the progress bar and the file name go on
			// updating; the timer closes the form when ApplyChanges is done.
			_grid.Enabled = _okButton.Enabled = _cancelButton.Enabled = false;
			_progress = new ArbitaryProgress( _progressBar );
			_progress.Start();
			new Thread( new ThreadStart( _hdkCfg.ApplyChanges ) ).Start();
			_applyTimer.Start();
		}

		private void applyTimer_Tick( object sender, EventArgs e )
		{
			if( _hdkCfg.FileCopying != null )
				_copyingLabel.Text = _hdkCfg.FileCopying.FullName;
			if( _hdkCfg.ApplyFinished )
			{
				// One more tick after the stop lets the progress thread finish its last step
				// before the form goes.
				if( _progress != null )
				{
					_progress.Stop();
					_progress = null;
					return;
				}
				_applyTimer.Stop();
				SaveAndClose();
			}
		}

		private void SaveAndClose()
		{
			using( FileStream fs = new FileStream( _hdkSource, FileMode.Create, FileAccess.Write ) )
			{
				_hdkCfg.Write( fs );
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
