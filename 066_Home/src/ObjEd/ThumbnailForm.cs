/*
 * A modal dialog that edits the small, large and maker thumbnail paths held in a ThumbnailResults
 * object for a game object or scene. The constructor makes the stored paths absolute and sets the
 * expected pixel sizes and description texts for the type. It then fills the path boxes for the
 * current culture's language, or the first supported one, and loads previews before hooking
 * TextChanged, so that later edits write back into the shared results. Each path change, whether
 * typed or picked with Browse, is stored under a null language when the checkbox is unchecked, or
 * under the selected language when it is checked. Validation requires an existing file under the
 * build folder with the exact expected size. OK re-validates and turns paths relative before
 * closing, while Cancel closes without validation.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using Home.Core;
using System.IO;

namespace Home.Object
{
	public class ThumbnailForm : Form
	{
		/// <summary>
		/// Shared with the caller, who reads it once the dialog closes; every path edit in this
		/// form mutates it directly.
		/// </summary>
		ThumbnailResults m_results;
		GameObjectType m_type;
		/// <summary>
		/// Exact pixel sizes that ValidateImage demands for each box; InitialiseByType sets them
		/// before any validation runs.
		/// </summary>
		Size m_smallSize;
		Size m_largeSize;
		Size m_makerSize;
		List<KeyValuePair<string, string>> m_files = new List<KeyValuePair<string, string>>();

		/// <summary>
		/// Owns the ErrorProvider and is released in Dispose.
		/// </summary>
		private IContainer components;
		private PictureBox SmallImage;
		private TextBox SmallImageLabel;
		private PictureBox LargeImage;
		private TextBox MakerImageLabel;
		private PictureBox MakerImage;
		private RichTextBox LargeImageLabel;
		private Button OKButton;
		private Button AbortButton;
		private ComboBox LanguageComboBox;
		private CheckBox LanguageCheckBox;
		private TextBox SmallImageTextBox;
		private Button SmallImageButton;
		/// <summary>
		/// One open dialog shared by all three Browse buttons, so its FileName always holds the
		/// most recent pick; the constructor limits it to PNG files.
		/// </summary>
		private OpenFileDialog OpenThumbnailForm;
		private Button LargeImageButton;
		private TextBox LargeImageTextBox;
		private Button MakerImageButton;
		private TextBox MakerImageTextBox;
		private ErrorProvider ErrorProvider;

		/// <summary>
		/// Picks which localised description phrases fill the labels; both values currently set the
		/// same sizes.
		/// </summary>
		public enum GameObjectType
		{
			kObject,
			kScene
		};
		
		#region UI Handler

		private enum PictureBoxType
		{
			kSmall,
			kLarge,
			kMaker
		};

		#endregion

		/// <summary>
		/// In order to open a thumbnail editor for a particular object, the object type and the thumbnail results 
		/// must be given so that the results can be processed when the form has completed
		/// </summary>
		/// <param name="type">the type of the object</param>
		/// <param name="results">the thumbnail paths to edit</param>
		public ThumbnailForm(GameObjectType type, ThumbnailResults results)
		{
			InitializeComponent();
			// Must run before the boxes are filled, because validation compares the shown paths
			// against the absolute build folder; OKButton_Click converts them back.
			results.MakePathsAbsolute();
			InitialiseByType(type);
			OpenThumbnailForm.Filter = "PNG (*.png)|*.png";

			m_results = results;
			string lang = CultureInfo.CurrentCulture.Name;
			// A culture that is no object language (the object editor runs in the invariant
			// culture) starts on the first language, so a language is always selected.
			if (Array.IndexOf(ObjectManager.SupportedLanguages, lang) < 0) lang = ObjectManager.SupportedLanguages[0];
			InitialisePictureBoxes(lang);
			
			// Setting SelectedItem fires LanguageComboBox_SelectedIndexChanged, which refills the
			// boxes for the same language before TextChanged is hooked, so nothing is written back
			// yet.
			LanguageComboBox.Items.AddRange(ObjectManager.SupportedLanguages);
			LanguageComboBox.SelectedItem = lang;
			// Starts disabled because the checkbox starts unchecked, which is the all-languages
			// mode.
			LanguageComboBox.Enabled = false;
			
			// File.Exists also returns false for an empty box, so an unset path leaves the preview
			// blank instead of making Image.FromFile throw.
			if (File.Exists(SmallImageTextBox.Text))
			{
				SmallImage.Image = System.Drawing.Image.FromFile(SmallImageTextBox.Text);
			}

			if (File.Exists(MakerImageTextBox.Text))
			{
				MakerImage.Image = System.Drawing.Image.FromFile(MakerImageTextBox.Text);
			}

			if (File.Exists(LargeImageTextBox.Text))
			{
				LargeImage.Image = System.Drawing.Image.FromFile(LargeImageTextBox.Text);
			}

			// Hooked only after the initial fill, so loading existing paths does not store them
			// again.
			SmallImageTextBox.TextChanged += new EventHandler(TextBox_TextChanged);
			LargeImageTextBox.TextChanged += new EventHandler(TextBox_TextChanged);
			MakerImageTextBox.TextChanged += new EventHandler(TextBox_TextChanged);

			// Runs TextBoxValidating on each path box so loaded paths that are missing, outside
			// the build folder or wrongly sized show their error icons from the start.
			this.ValidateChildren();
		}

		#region Initialise Form

		/// <summary>
		/// Initialises the form for scenes or objects
		/// </summary>
		/// <param name="type">the type of the object</param>
		private void InitialiseByType(GameObjectType type)
		{
			m_type = type;
			// Both cases use 128x128 for small and maker and 320x176 for large; only the phrase
			// keys, Object versus Scene, differ.
			switch (m_type)
			{
				case GameObjectType.kObject:
					m_smallSize = new Size(128, 128);
					m_largeSize = new Size(320, 176);
					m_makerSize = new Size(128, 128);
					SmallImageLabel.Text = ApplicationLocalisation.Instance.GetPhrase("SmallImageObjectDescriptionTitle");
					SmallImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("SmallImageObjectDescriptionSize");
					SmallImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("SmallImageObjectDescriptionDetails");
					LargeImageLabel.Text = ApplicationLocalisation.Instance.GetPhrase("LargeImageObjectDescriptionTitle");
					LargeImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("LargeImageObjectDescriptionSize");
					LargeImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("LargeImageObjectDescriptionDetails");
					MakerImageLabel.Text = ApplicationLocalisation.Instance.GetPhrase("MakerImageObjectDescriptionTitle");
					MakerImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("MakerImageObjectDescriptionSize");
					MakerImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("MakerImageObjectDescriptionDetails");
					break;
				case GameObjectType.kScene:
					m_smallSize = new Size(128, 128);
					m_largeSize = new Size(320, 176);
					m_makerSize = new Size(128, 128);
					SmallImageLabel.Text = ApplicationLocalisation.Instance.GetPhrase("SmallImageSceneDescriptionTitle");
					SmallImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("SmallImageSceneDescriptionSize");
					SmallImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("SmallImageSceneDescriptionDetails");
					LargeImageLabel.Text = ApplicationLocalisation.Instance.GetPhrase("LargeImageSceneDescriptionTitle");
					LargeImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("LargeImageSceneDescriptionSize");
					LargeImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("LargeImageSceneDescriptionDetails");
					MakerImageLabel.Text = ApplicationLocalisation.Instance.GetPhrase("MakerImageSceneDescriptionTitle");
					MakerImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("MakerImageSceneDescriptionSize");
					MakerImageLabel.Text += "\r\n\r\n" + ApplicationLocalisation.Instance.GetPhrase("MakerImageSceneDescriptionDetails");
					break;
			}
		}

		/// <summary>
		/// Initialises the picture box paths for the given language, or blank paths where none are set
		/// </summary>
		/// <param name="lang">lang to use at the start</param>
		private void InitialisePictureBoxes(string lang)
		{
			// Keyed by language name; when the language has no entry, the boxes keep whatever text
			// they already hold.
			Dictionary<string, string[]> paths = m_results.Paths;
			
			if (paths.ContainsKey(lang))
			{
				//load images based on language
				if ((m_results.GetSmallImagePath(lang) != null) && (m_results.GetSmallImagePath(lang) != ""))
				{
					SmallImageTextBox.Text = m_results.GetSmallImagePath(lang);
				}
				else
				{
					SmallImageTextBox.Text = "";
				}

				if ((m_results.GetLargeImagePath(lang) != null) && (m_results.GetLargeImagePath(lang) != ""))
				{
					LargeImageTextBox.Text = m_results.GetLargeImagePath(lang);
				}
				else
				{
					LargeImageTextBox.Text = "";
				}

				if ((m_results.GetMakerImagePath(lang) != null) && (m_results.GetMakerImagePath(lang) != ""))
				{
					MakerImageTextBox.Text = m_results.GetMakerImagePath(lang);
				}
				else
				{
					MakerImageTextBox.Text = "";
				}
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the path from the textbox
		/// </summary>
		public string SmallImagePath
		{
			get { return SmallImageTextBox.Text; }
		}

		/// <summary>
		/// Gets the path from the textbox
		/// </summary>
		public string LargeImagePath
		{
			get { return LargeImageTextBox.Text; }
		}

		/// <summary>
		/// Gets the path from the textbox
		/// </summary>
		public string MakerImagePath
		{
			get { return MakerImageTextBox.Text; }
		}

		
		/// <summary>
		/// Gets the selected language
		/// </summary>
		public string SelectedLanguage
		{
			// The constructor always selects a supported language, so SelectedItem is set once the
			// form exists.
			get { return LanguageComboBox.SelectedItem.ToString(); }
		}

		/// <summary>
		/// Gets the checkbox state
		/// </summary>
		public bool ApplyToAllLanguages
		{
			// Inverted because the checkbox text reads apply to one language only, so unchecked
			// means all languages.
			get { return (!LanguageCheckBox.Checked); }
		}

		#endregion

		#region Event Handlers

		private void SmallImage_DragDrop(object sender, DragEventArgs e)
		{

		}

		private void SmallImage_DragEnter(object sender, DragEventArgs e)
		{

		}

		/// <summary>
		/// Processes a change in language
		/// </summary>
		/// <param name="sender">The combobox</param>
		/// <param name="e">event data</param>
		private void LanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox languageBox = sender as ComboBox;
			String lang = languageBox.SelectedItem.ToString();
			InitialisePictureBoxes(lang);
		}

		/// <summary>
		/// Processes the check box event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LanguageCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The language can be chosen only in per-language mode, where the Browse and text
			// handlers store paths under this selection.
			LanguageComboBox.Enabled = LanguageCheckBox.Checked;
		}

		/// <summary>
		/// Common code for the thumbnail browse buttons.
		/// </summary>
		/// <returns></returns>
		private bool HandleOpenFileDialog(TextBox box)
		{
			// Setting box.Text already fires TextBox_TextChanged, which stores the path and loads
			// the preview; this method then validates and returns true only for a non-empty path
			// that exists.
			if (OpenThumbnailForm.ShowDialog() == DialogResult.OK)
			{
				box.Text = OpenThumbnailForm.FileName;
				this.ValidateChildren();
				if (OpenThumbnailForm.FileName != "" && File.Exists(OpenThumbnailForm.FileName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Processes the small thumbnail changed event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SmallImageButton_Click(object sender, EventArgs e)
		{
			// Stores the picked file under a null language in all-languages mode, or under the
			// combo's language otherwise, then reloads the preview from the same file.
			if (HandleOpenFileDialog(SmallImageTextBox))
			{
				if (!LanguageCheckBox.Checked)
				{
					m_results.SetSmallImagePath(null, OpenThumbnailForm.FileName);
				}
				else
				{
					m_results.SetSmallImagePath(LanguageComboBox.SelectedItem.ToString(), OpenThumbnailForm.FileName);
				}
				SmallImage.Image = System.Drawing.Image.FromFile(OpenThumbnailForm.FileName);
			}
		}

		/// <summary>
		/// Processes the large image changed text box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LargeImageButton_Click(object sender, EventArgs e)
		{
			if (HandleOpenFileDialog(LargeImageTextBox))
			{
				if (!LanguageCheckBox.Checked)
				{
					m_results.SetLargeImagePath(null, OpenThumbnailForm.FileName);
				}
				else
				{
					m_results.SetLargeImagePath(LanguageComboBox.SelectedItem.ToString(), OpenThumbnailForm.FileName);
				}
				LargeImage.Image = System.Drawing.Image.FromFile(OpenThumbnailForm.FileName);
			}
		}

		/// <summary>
		/// Processes the manufacture image changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MakerImageButton_Click(object sender, EventArgs e)
		{
			if (HandleOpenFileDialog(MakerImageTextBox))
			{
				if (!LanguageCheckBox.Checked)
				{
					m_results.SetMakerImagePath(null, OpenThumbnailForm.FileName);
				}
				else
				{
					m_results.SetMakerImagePath(LanguageComboBox.SelectedItem.ToString(), OpenThumbnailForm.FileName);
				}
				MakerImage.Image = System.Drawing.Image.FromFile(OpenThumbnailForm.FileName);
			}
		}

		/// <summary>
		/// used for small, large and maker image boxes, updates based on which one was hit
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			// Dispatches on the control Name set in InitializeComponent; renaming one of the three
			// boxes would reach the default branch and throw.
			TextBox textBox = sender as TextBox;
			Image newImage = null;
			// Image.FromFile throws OutOfMemoryException for a file that is not a readable image;
			// the preview is then cleared, yet the typed path is still stored below.
			if (File.Exists(textBox.Text))
			{
				try
				{
					newImage = System.Drawing.Image.FromFile(textBox.Text);
				}
				catch (OutOfMemoryException)
				{
					newImage = null;
				}
			}
			switch(textBox.Name)
			{
				case "SmallImageTextBox":
					SmallImage.Image = newImage;
					if (!LanguageCheckBox.Checked)
					{
						// Paths are stored as typed, even when empty or invalid; only
						// TextBoxValidating and the OK button reject them.
						m_results.SetSmallImagePath(null, textBox.Text);
					}
					else
					{
						m_results.SetSmallImagePath(LanguageComboBox.SelectedItem.ToString(), textBox.Text);
					}
					break;
				case "LargeImageTextBox":
					LargeImage.Image = newImage;
					if (!LanguageCheckBox.Checked)
					{
						m_results.SetLargeImagePath(null, textBox.Text);
					}
					else
					{
						m_results.SetLargeImagePath(LanguageComboBox.SelectedItem.ToString(), textBox.Text);
					}
					break;
				case "MakerImageTextBox":
					MakerImage.Image = newImage;
					if (!LanguageCheckBox.Checked)
					{
						m_results.SetMakerImagePath(null, textBox.Text);
					}
					else
					{
						m_results.SetMakerImagePath(LanguageComboBox.SelectedItem.ToString(), textBox.Text);
					}
					break;
				default:
					throw new Exception("Unknown Textbox");
			}
		}

		/// <summary>
		/// Ensures the textbox has the correct path
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBoxValidating(object sender, CancelEventArgs e)
		{
			TextBox box = sender as TextBox;
			// The simplified form is used only for the checks; the box keeps the text as typed.
			string str = PathUtils.Simplify(box.Text);
			// An empty path clears any error and passes, so a thumbnail may be left unset.
			if (str == "")
			{
				ErrorProvider.SetError(box, "");
				return;
			}
			// Prefix match ignores case, so a path under the build folder passes this step
			// whatever its letter case.
			if (str.StartsWith(ObjectManager.BuildFolder, StringComparison.OrdinalIgnoreCase))
			{
				if (!File.Exists(str))
				{
					ErrorProvider.SetError(box, ApplicationLocalisation.Instance.GetPhrase("FileDoesNotExist") + " : " + ObjectManager.ResourceRoot);
					// Resetting DialogResult and cancelling stops a pending OK close and keeps
					// focus on the faulty box until it is corrected.
					this.DialogResult = DialogResult.None;
					e.Cancel = true;
					box.Focus();
				}
				else
				{
					string error = "";
					if (!ValidateImage(str, box, out error))
					{
						ErrorProvider.SetError(box, error);
						this.DialogResult = DialogResult.None;
						e.Cancel = true;
						box.Focus();
					}
					else
					{
						ErrorProvider.SetError(box, "");
					}
				}
			}	
			else
			{
				ErrorProvider.SetError(box, ApplicationLocalisation.Instance.GetPhrase("FileNotInBuildFolder") + " : " + ObjectManager.BuildFolder);
				this.DialogResult = DialogResult.None;
				e.Cancel = true;
				box.Focus();
			}
		}

		/// <summary>
		/// Validates file is right size
		/// </summary>
		/// <param name="path"></param>
		/// <param name="box"></param>
		/// <returns></returns>
		private bool ValidateImage(string path, TextBox box, out string msg)
		{
			Image image;
			try
			{
				image = Image.FromFile(path);
			}
			catch (OutOfMemoryException)
			{
				msg = "Not a valid image file";
				return false;
			}
			// Stays 0x0 for a box name not listed below, so any real image fails that check.
			Size correctSize = new Size(0, 0);
			switch (box.Name)
			{
				case "SmallImageTextBox":
					correctSize = m_smallSize;
					break;
				case "LargeImageTextBox":
					correctSize = m_largeSize;
					break;
				case "MakerImageTextBox":
					correctSize = m_makerSize;
					break;
			}
			// For example, a 320x176 file in the small box gives the message with 320 x 176,
			// should be 128 x 128, and cancels validation.
			if ((image.Height == (correctSize.Height)) && (image.Width == (correctSize.Width)))
			{
				msg = "";
				return true;
			}
			else
			{
				msg = String.Format("{0} : {1} x {2}, should be {3} x {4}", ApplicationLocalisation.Instance.GetPhrase("IncorrectThumbnailSize"), image.Width, image.Height, correctSize.Width, correctSize.Height);
				return false;
			}
		}

		/// <summary>
		/// Processes the OK button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OKButton_Click(object sender, EventArgs e)
		{
			// ValidateChildren returns false if any Validating handler set e.Cancel, and the
			// dialog then stays open with its errors shown.
			if (this.ValidateChildren())
			{
				// Results are turned relative only on this path, just before DialogResult is set
				// to OK.
				m_results.MakePathsRelative();
				DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Disposing the container also releases the ErrorProvider created with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; the label texts set here are replaced by InitialiseByType in the
		/// constructor, and AbortButton has CausesValidation off so Cancel and Escape close without
		/// running TextBoxValidating.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SmallImage = new System.Windows.Forms.PictureBox();
			this.SmallImageLabel = new System.Windows.Forms.TextBox();
			this.LargeImage = new System.Windows.Forms.PictureBox();
			this.MakerImageLabel = new System.Windows.Forms.TextBox();
			this.MakerImage = new System.Windows.Forms.PictureBox();
			this.LargeImageLabel = new System.Windows.Forms.RichTextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.AbortButton = new System.Windows.Forms.Button();
			this.LanguageComboBox = new System.Windows.Forms.ComboBox();
			this.LanguageCheckBox = new System.Windows.Forms.CheckBox();
			this.SmallImageTextBox = new System.Windows.Forms.TextBox();
			this.SmallImageButton = new System.Windows.Forms.Button();
			this.OpenThumbnailForm = new System.Windows.Forms.OpenFileDialog();
			this.LargeImageButton = new System.Windows.Forms.Button();
			this.LargeImageTextBox = new System.Windows.Forms.TextBox();
			this.MakerImageButton = new System.Windows.Forms.Button();
			this.MakerImageTextBox = new System.Windows.Forms.TextBox();
			this.ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.SmallImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LargeImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MakerImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// SmallImage
			// 
			this.SmallImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SmallImage.Location = new System.Drawing.Point(12, 12);
			this.SmallImage.Name = "SmallImage";
			this.SmallImage.Size = new System.Drawing.Size(128, 128);
			this.SmallImage.TabIndex = 1;
			this.SmallImage.TabStop = false;
			this.SmallImage.DragDrop += new System.Windows.Forms.DragEventHandler(this.SmallImage_DragDrop);
			this.SmallImage.DragEnter += new System.Windows.Forms.DragEventHandler(this.SmallImage_DragEnter);
			// 
			// SmallImageLabel
			// 
			this.SmallImageLabel.BackColor = System.Drawing.SystemColors.Control;
			this.SmallImageLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.SmallImageLabel.Location = new System.Drawing.Point(146, 12);
			this.SmallImageLabel.Multiline = true;
			this.SmallImageLabel.Name = "SmallImageLabel";
			this.SmallImageLabel.ReadOnly = true;
			this.SmallImageLabel.Size = new System.Drawing.Size(208, 128);
			this.SmallImageLabel.TabIndex = 2;
			this.SmallImageLabel.TabStop = false;
			this.SmallImageLabel.Text = "Small Thumbnail\r\n\r\n128 x 128\r\n\r\nThe thumbnail displayed in the on-screen display when lists of objects are shown, e.g. when purchasing an object.\r\n";
			// 
			// LargeImage
			// 
			this.LargeImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LargeImage.Location = new System.Drawing.Point(12, 173);
			this.LargeImage.Name = "LargeImage";
			this.LargeImage.Size = new System.Drawing.Size(128, 128);
			this.LargeImage.TabIndex = 6;
			this.LargeImage.TabStop = false;
			// 
			// MakerImageLabel
			// 
			this.MakerImageLabel.BackColor = System.Drawing.SystemColors.Control;
			this.MakerImageLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.MakerImageLabel.Location = new System.Drawing.Point(146, 334);
			this.MakerImageLabel.Multiline = true;
			this.MakerImageLabel.Name = "MakerImageLabel";
			this.MakerImageLabel.ReadOnly = true;
			this.MakerImageLabel.Size = new System.Drawing.Size(208, 128);
			this.MakerImageLabel.TabIndex = 12;
			this.MakerImageLabel.TabStop = false;
			this.MakerImageLabel.Text = "Maker Thumbnail\r\n\r\n128 x 128\r\n\r\nThe logo of the company that created the image.";
			// 
			// MakerImage
			// 
			this.MakerImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MakerImage.Location = new System.Drawing.Point(12, 334);
			this.MakerImage.Name = "MakerImage";
			this.MakerImage.Size = new System.Drawing.Size(128, 128);
			this.MakerImage.TabIndex = 11;
			this.MakerImage.TabStop = false;
			// 
			// LargeImageLabel
			// 
			this.LargeImageLabel.BackColor = System.Drawing.SystemColors.Control;
			this.LargeImageLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.LargeImageLabel.Location = new System.Drawing.Point(146, 173);
			this.LargeImageLabel.Name = "LargeImageLabel";
			this.LargeImageLabel.ReadOnly = true;
			this.LargeImageLabel.Size = new System.Drawing.Size(208, 128);
			this.LargeImageLabel.TabIndex = 15;
			this.LargeImageLabel.TabStop = false;
			this.LargeImageLabel.Text = "Large Image\n\nLarge Image shown when there is more screen space available.";
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(271, 516);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 16;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// AbortButton
			// 
			this.AbortButton.CausesValidation = false;
			this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.AbortButton.Location = new System.Drawing.Point(197, 516);
			this.AbortButton.Name = "AbortButton";
			this.AbortButton.Size = new System.Drawing.Size(75, 23);
			this.AbortButton.TabIndex = 17;
			this.AbortButton.Text = "Cancel";
			this.AbortButton.UseVisualStyleBackColor = true;
			// 
			// LanguageComboBox
			// 
			this.LanguageComboBox.FormattingEnabled = true;
			this.LanguageComboBox.Location = new System.Drawing.Point(12, 518);
			this.LanguageComboBox.Name = "LanguageComboBox";
			this.LanguageComboBox.Size = new System.Drawing.Size(121, 21);
			this.LanguageComboBox.TabIndex = 18;
			this.LanguageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
			// 
			// LanguageCheckBox
			// 
			this.LanguageCheckBox.AutoSize = true;
			this.LanguageCheckBox.Location = new System.Drawing.Point(12, 495);
			this.LanguageCheckBox.Name = "LanguageCheckBox";
			this.LanguageCheckBox.Size = new System.Drawing.Size(154, 17);
			this.LanguageCheckBox.TabIndex = 22;
			this.LanguageCheckBox.Text = "Apply to one language only";
			this.LanguageCheckBox.UseVisualStyleBackColor = true;
			this.LanguageCheckBox.CheckedChanged += new System.EventHandler(this.LanguageCheckBox_CheckedChanged);
			// 
			// SmallImageTextBox
			// 
			this.SmallImageTextBox.Location = new System.Drawing.Point(13, 144);
			this.SmallImageTextBox.Name = "SmallImageTextBox";
			this.SmallImageTextBox.Size = new System.Drawing.Size(237, 20);
			this.SmallImageTextBox.TabIndex = 23;
			this.SmallImageTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxValidating);
			// 
			// SmallImageButton
			// 
			this.SmallImageButton.Location = new System.Drawing.Point(271, 144);
			this.SmallImageButton.Name = "SmallImageButton";
			this.SmallImageButton.Size = new System.Drawing.Size(75, 23);
			this.SmallImageButton.TabIndex = 24;
			this.SmallImageButton.Text = "Browse";
			this.SmallImageButton.UseVisualStyleBackColor = true;
			this.SmallImageButton.Click += new System.EventHandler(this.SmallImageButton_Click);
			// 
			// LargeImageButton
			// 
			this.LargeImageButton.Location = new System.Drawing.Point(271, 308);
			this.LargeImageButton.Name = "LargeImageButton";
			this.LargeImageButton.Size = new System.Drawing.Size(75, 23);
			this.LargeImageButton.TabIndex = 26;
			this.LargeImageButton.Text = "Browse";
			this.LargeImageButton.UseVisualStyleBackColor = true;
			this.LargeImageButton.Click += new System.EventHandler(this.LargeImageButton_Click);
			// 
			// LargeImageTextBox
			// 
			this.LargeImageTextBox.Location = new System.Drawing.Point(13, 308);
			this.LargeImageTextBox.Name = "LargeImageTextBox";
			this.LargeImageTextBox.Size = new System.Drawing.Size(237, 20);
			this.LargeImageTextBox.TabIndex = 25;
			this.LargeImageTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxValidating);
			// 
			// MakerImageButton
			// 
			this.MakerImageButton.Location = new System.Drawing.Point(270, 469);
			this.MakerImageButton.Name = "MakerImageButton";
			this.MakerImageButton.Size = new System.Drawing.Size(75, 23);
			this.MakerImageButton.TabIndex = 28;
			this.MakerImageButton.Text = "Browse";
			this.MakerImageButton.UseVisualStyleBackColor = true;
			this.MakerImageButton.Click += new System.EventHandler(this.MakerImageButton_Click);
			// 
			// MakerImageTextBox
			// 
			this.MakerImageTextBox.Location = new System.Drawing.Point(12, 469);
			this.MakerImageTextBox.Name = "MakerImageTextBox";
			this.MakerImageTextBox.Size = new System.Drawing.Size(238, 20);
			this.MakerImageTextBox.TabIndex = 27;
			this.MakerImageTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.TextBoxValidating);
			// 
			// ErrorProvider
			// 
			this.ErrorProvider.ContainerControl = this;
			// 
			// ThumbnailForm
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.AbortButton;
			this.ClientSize = new System.Drawing.Size(359, 549);
			this.ControlBox = false;
			this.Controls.Add(this.MakerImageButton);
			this.Controls.Add(this.MakerImageTextBox);
			this.Controls.Add(this.LargeImageButton);
			this.Controls.Add(this.LargeImageTextBox);
			this.Controls.Add(this.SmallImageButton);
			this.Controls.Add(this.SmallImageTextBox);
			this.Controls.Add(this.LanguageCheckBox);
			this.Controls.Add(this.LanguageComboBox);
			this.Controls.Add(this.AbortButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.LargeImageLabel);
			this.Controls.Add(this.MakerImageLabel);
			this.Controls.Add(this.MakerImage);
			this.Controls.Add(this.LargeImage);
			this.Controls.Add(this.SmallImageLabel);
			this.Controls.Add(this.SmallImage);
			this.MaximizeBox = false;
			this.Name = "ThumbnailForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Thumbnail Editor";
			((System.ComponentModel.ISupportInitialize)(this.SmallImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LargeImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MakerImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

}
