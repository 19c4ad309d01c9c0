/*
 * Builds the export wizard's main panel and keeps its three pickers in step with a shared
 * PresetsCache: profile, then quality preset, then one SinglePipelinePanel row per visible
 * pipeline. Choosing a profile rebuilds the pipeline rows and then the preset list. Choosing a
 * preset ticks the rows to match it. Ticking a row or editing a pipeline's options through its
 * "..." button writes into the cache's current preset, first cloning it into "Custom" if it was a
 * named preset. InitGui must run before any other member, since every method reads _profiles and
 * _presetsCache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Localisation;
using SetLib;

namespace ExportWizard
{
	public partial class MainPanel : UserControl, IProfilePresetEditor
	{
		private Profiles _profiles;
		private PresetsCache _presetsCache;

		/// <summary>
		/// Set only while OnSelectedPresetChanged ticks rows by code, so UpdatePipelineChecked does
		/// not fork the preset into "Custom" for those ticks.
		/// </summary>
		private bool selectedPresetChanging;

		public MainPanel()
		{
			InitializeComponent();
		}

		public void InitGui(Profiles profiles, PresetsCache presetsCache)
		{
			_profiles = profiles;
			_presetsCache = presetsCache;

			// Both choosers hold key/value pairs and show the Value half, which is the localised
			// caption; Utils.GetKey reads the key back.
			presetChooser.DisplayMember = "Value";
			profileChooser.DisplayMember = "Value";

			// The handlers are attached before the profile list is filled, so the selection made
			// during that fill reaches OnSelectedProfileChanged and builds the rest of the panel.
			profileChooser.SelectedIndexChanged += profileChooser_SelectedIndexChanged;
			presetChooser.SelectedIndexChanged += presetChooser_SelectedIndexChanged;

			Localise();

			SyncProfileChooser_To_Cache();

			Utils.SelectItemWithKey(profileChooser, presetsCache.CurrentProfileName);

			// The save button is only shown when the wizard runs under the "internal" options
			// profile.
			saveCustomPreset.Visible = (Options.Get.Profile == "internal");
		}
		
		public ProfilePreset ProfilePreset { get { return _presetsCache.Current; } }

		public Button GetCancelButton() { return cancelButton; }

		public Button GetExportButton() { return exportButton; }


		private void profileChooser_SelectedIndexChanged(object sender, EventArgs e)
		{
			string key = Utils.GetKey(profileChooser.SelectedItem);
			OnSelectedProfileChanged(key);
		}

		private void presetChooser_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedPresetChanged();
		}

		private void launchPipelineEditorButton_Click(object sender, EventArgs e)
		{
			// This is null if the sender is not a button of a row currently in pipelineListPanel.
			string pipelineId = GetPipelineIdFromObject(sender);

			GetNewPipelineOptionsForPipeline(pipelineId);
		}

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			string pipelineId = GetPipelineIdFromObject(sender);

			CheckBox chk = sender as CheckBox;
			
			UpdatePipelineChecked(pipelineId, chk.Checked);
		}

		private void Localise()
		{
			label2.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "ProfileSelect");
			label3.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "PipelinesSelect");
			label4.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "Description");
			label5.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "PresetSelect");

			groupBox1.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "Stage1");
			groupBox2.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "Stage2");
			groupBox5.Text = Localiser.GetString(Options.Get.LocalisedRegion, "ExportWizard", "Gui", "Stage3");
		}


		private void SyncProfileChooser_To_Cache()
		{
			List<string> profileIds = _profiles.GetProfileIds(Options.Get.Profile);

			profileChooser.Items.Clear();

			foreach (string id in profileIds)
			{
				string name = id;
				string caption = Localiser.GetString(Options.Get.LocalisedRegion, "Profiles", id, "Caption");

				profileChooser.Items.Add(Utils.GetPair(name, caption));
			}

			Utils.SelectItemWithKey(profileChooser, _presetsCache.CurrentProfileName);

			// A chooser with one item is shown but cannot be changed. If the cache's current name
			// is not in the list, the first item is selected instead.
			profileChooser.Enabled = profileChooser.Items.Count > 1;

			if (profileChooser.SelectedIndex == -1)
			{
				profileChooser.SelectedIndex = 0;
			}
		}

		private void SyncPresetChooser_To_Cache()
		{
			List<KeyValuePair<string, string>> presets = _presetsCache.GetPresetsGuiData(_presetsCache.CurrentProfileName);

			presetChooser.Items.Clear();

			foreach (KeyValuePair<string, string> p in presets)
				presetChooser.Items.Add(p);

			Utils.SelectItemWithKey(presetChooser, _presetsCache.CurrentPresetName);

			presetChooser.Enabled = presetChooser.Items.Count > 1;

			if (presetChooser.SelectedIndex == -1)
			{
				presetChooser.SelectedIndex = 0;
			}
		}

		private void SyncPipelineChooser_To_Cache()
		{
			string profileId = _presetsCache.CurrentProfileName;
			Profile profile = _profiles.GetProfile(profileId);
			List<string> pipelineIds = profile.GetPipelineIds(Options.Get.Profile);

			pipelineListPanel.Controls.Clear();

			foreach (string pipelineId in pipelineIds)
			{
				// Hidden pipelines get no row, so later loops over pipelineListPanel.Controls
				// never see them.
				bool visible = profile.PipelineIsVisible(profile.GetPipelineObj(pipelineId), profileId);

				if (visible)
				{
					SinglePipelinePanel spp = new SinglePipelinePanel(pipelineId);
					// The "..." button is shown only for pipelines with at least one dynamic
					// argument.
					spp.AdvancedOptionsVisible = (PipelineSetClass.GetNumDynArgs(pipelineId) > 0);

					spp.CheckBox.CheckedChanged += CheckBox_CheckedChanged;
					spp.Button.Click += launchPipelineEditorButton_Click;

					pipelineListPanel.Controls.Add(spp);
				}
			}
		}

		private void OnSelectedProfileChanged(string selectedProfileId)
		{
			_presetsCache.CurrentProfileName = selectedProfileId;

			// update pipeline ticks and descriptions based on cache

			profileDescriptionLabel.Text = Localiser.GetString(Options.Get.LocalisedRegion, "Profiles", selectedProfileId, "Description");
			
			// Pipeline rows are built before the preset list because selecting a preset there runs
			// OnSelectedPresetChanged, which ticks the rows that exist at that moment.
			SyncPipelineChooser_To_Cache();
			
			SyncPresetChooser_To_Cache();
		}

		private void OnSelectedPresetChanged()
		{
			selectedPresetChanging = true;

			// The profile name is taken again from the profile chooser, so the cache holds the
			// profile and preset pair that is on screen.
			_presetsCache.CurrentProfileName = Utils.GetKey(profileChooser.SelectedItem);
			_presetsCache.CurrentPresetName = Utils.GetKey(presetChooser.SelectedItem);

			presetDescriptionLabel.Text =
				Localiser.GetString(Options.Get.LocalisedRegion, "Presets", ProfilePreset.PresetName, "Description");


			string profileId = _presetsCache.CurrentProfileName;
			Profile p = _profiles.GetProfile(profileId);

			// persist the ticked options based on the preset instead
			foreach (SinglePipelinePanel spp in pipelineListPanel.Controls)
			{
				string id = spp.PipelineId;
				bool run = ProfilePreset.ShouldPipelineRun(id, false);
				
				// A tick changed here raises CheckedChanged, which runs UpdatePipelineChecked with
				// selectedPresetChanging still true.
				TickPipelineWithId(id, run);
			}

			selectedPresetChanging = false;

			// Only a "Custom" preset can be saved to a file.
			saveCustomPreset.Enabled = (ProfilePreset.PresetName == "Custom");
		}

		private void GetNewPipelineOptionsForPipeline(string pipelineId)
		{
			Pipeline pipeline = PipelineSetClass.GetNamedPipeline(pipelineId, PipelineSetClass.Get);

			Profile profile = _profiles.GetProfile(_presetsCache.CurrentProfileName);
			
			IPipelinePresetEditor editUI = PipelinePresetEditorFactory.GetEditor(pipeline, ExportWizard.ExportEnvironment, profile.Id);

			editUI.InitGui(pipeline, profile);

			PipelinePreset preset = _presetsCache.Current.GetPipelinePreset(pipelineId);

			Form f = editUI.GetForm();

			Utils.InitLookAndFeel(Options.Get.Dcc, IntPtr.Zero, f);

			PipelinePreset newPreset = editUI.GetPipelinePreset(f, pipelineId, preset);

			// A null result from the editor means no change, so the cache is left untouched.
			if (newPreset == null)
			{
				return;
			}

			// Editing a named preset first copies it as "Custom", so the named preset keeps its
			// own settings. The chooser is synced afterwards so that it shows "Custom".
			if (_presetsCache.Current.PresetName != "Custom")
			{
				_presetsCache.CloneCurrent("Custom");
			}

			_presetsCache.Current.SetPipelinePreset(newPreset, true);

			SyncPresetChooser_To_Cache();
		}

		private void UpdatePipelineChecked(string pipelineId, bool isChecked)
		{
			// Don't adjust the selections if the preset is changing
			if ((_presetsCache.Current.PresetName != "Custom") && !selectedPresetChanging)
			{
				_presetsCache.CloneCurrent("Custom");
			}

			_presetsCache.Current.SetPipelineToRun(pipelineId, isChecked);

			SyncPresetChooser_To_Cache();
		}
		
		private string GetPipelineIdFromObject(object o)
		{
			foreach (SinglePipelinePanel p in pipelineListPanel.Controls)
			{
				if (p.Button == o || p.CheckBox == o)
					return p.PipelineId;
			}
			return null;
		}

		private void TickPipelineWithId(string pipelineId, bool check)
		{
			foreach (SinglePipelinePanel p in pipelineListPanel.Controls)
			{
				// Only the first row with this id is changed. The "..." button is enabled only
				// while its pipeline is ticked.
				if (string.Equals(p.PipelineId, pipelineId))
				{
					p.Checked = check;
					p.EnablePipelineView = check;
					return;
				}
			}
		}

		private void saveCustomPreset_Click(object sender, EventArgs e)
		{
			GetPresetNameAndLocation gpnl = new GetPresetNameAndLocation(_presetsCache);
			var res = gpnl.ShowDialog();

			if (res == DialogResult.Cancel)
				return;

			// The file goes in Options.Get.PresetDir under the name from the dialog. If that file
			// already exists, nothing is renamed or saved.
			FileInfo fi = new FileInfo(Options.Get.PresetDir + Path.DirectorySeparatorChar + gpnl.PresetFilename);

			if (fi.Exists)
			{
				MessageBox.Show("File already exists: " + fi.FullName);
				return;
			}

			// The rename and chooser refresh happen only once the file is known to be new.
			_presetsCache.Current.PresetName = gpnl.PresetName;

			// so that the cache sees it
			_presetsCache.CurrentPresetName = gpnl.PresetName;

			SyncPresetChooser_To_Cache();

			_presetsCache.Current.SaveProfilePresetToFile(fi.FullName);
		}
	}
}
