/*
 * Shows one pipeline group as a checkbox plus an options button. The checkbox text is bound to the
 * group's description, and its ticked state is read from and written back to the export settings
 * by group id. The options button is enabled only while the box is ticked and is hidden when the
 * group has no options. Confirming the options dialog raises AliasesChanging with the edited
 * aliases.
 */
using System;
using System.Windows.Forms;
using DccComms;
using ExportWizard.OptionsForms;
using PipelineLib;

namespace ExportWizard
{
    public partial class GroupControl : UserControl
    {
        #region Instance Variables

        private HomePipeline _homePipeline;
        private PipelineView.Group _group = null;
        private PipelineLib.ExportSettings _settings;
        private DccComms.DccComms _comms;

        #endregion

        public GroupControl( HomePipeline homePipeline, PipelineView.Group group, ExportSettings settings, DccComms.DccComms comms )
        {
            InitializeComponent();
            _homePipeline = homePipeline;
            _group = group;
            _comms = comms;

            this.checkBox.DataBindings.Add( "Text", _group, "LocalisedDescription" );
            this.checkBox.CheckedChanged += checkBox_CheckedChanged;

            // Data binding makes the button's Enabled follow the checkbox's Checked, so options
            // open only for a ticked group.
            this.optionsButton.DataBindings.Add( "Enabled", checkBox, "Checked" );
            this.optionsButton.Click += optionsButton_Click;

            if (_group != null)
            {
                this.optionsButton.Visible = OptionsConfig.HasOptions(_group.Id);
            }
            
            BindExportSettings( settings );
        }

        void optionsButton_Click( object sender, EventArgs e )
        {
            IGroupOptionsForm f = OptionsConfig.GetOptionsDialog( _group.Id, _comms );
            // The dialog is seeded with the current aliases so it edits them rather than starting
            // empty.
            f.SetAliases(_settings.Aliases.GetDict());
            if (DialogResult.OK == f.GetForm().ShowDialog( this.ParentForm ))
            {
                AliasSet sa = new AliasSet(f.GetAliases());
                AliasesChanging( _settings, sa );
            }
        }

        void checkBox_CheckedChanged( object sender, EventArgs e )
        {
            CheckBox cb = (CheckBox)sender;
            _settings.SetGroupTicked( _group.Id, cb.Checked );
        }

        public void BindExportSettings( ExportSettings settings )
        {
            // Assigned before Checked is set, because changing Checked fires
            // checkBox_CheckedChanged, which writes to _settings.
            _settings = settings;
            checkBox.Checked = _settings.IsGroupTicked( _group.Id );
            
            //UI Override
            if (_group.UiOverride != null)
            {
                this.checkBox.Enabled = _group.UiOverride.Enabled;
                // If this differs from the stored state, the change handler writes it back to the
                // settings.
                this.checkBox.Checked = _group.UiOverride.Checked;
                this.Visible = _group.UiOverride.Visible;
            }
        }
        /// <summary>
        /// Receives the bound settings and the alias set built from the dialog's result.
        /// </summary>
        public delegate void AliasesChangingHandler( ExportSettings settings, AliasSet aliasSet );
        public event AliasesChangingHandler AliasesChanging;
    }
}
