/*
 * A WinForms row for editing one age rating entry: country, rating system, rating, minimum age,
 * parental control level, content descriptors and additional data. Choices cascade. Choosing a
 * country refills the rating system list, and choosing a system refills the ratings and clears the
 * descriptors. After each change the owning AgeRatingForm is asked to refresh its summary. When
 * built from an existing item, Initialise replays the stored values through these same handlers.
 * The properties read the current choices back, and IsDataValid and GetUserWarnings compare them
 * with the original data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace AgeRating
{
	public class AgeRatingItemControl : UserControl
	{
		/// <summary>
		/// item may be null for a new, empty row; parent is kept so the handlers can refresh its
		/// summary.
		/// </summary>
		public AgeRatingItemControl(AgeRatingDataItem item, AgeRatingForm parent)
		{
			InitializeComponent();
			m_ageRatingDataItem = item;
			m_parentForm = parent;
			
			m_countryComboBox.DisplayMember = "Name";
			m_countryComboBox.Items.Clear();
			// Entry "All" is not a Country, so CountryCode reads null for it and the country
			// handler offers every rating system; the system handler later replaces it with a
			// string such as "All " plus the system's display name.
			m_countryComboBox.Items.Add(new StringBuilder("All"));
			m_countryComboBox.Items.AddRange(AgeRatingResources.Countries.ToArray());

			m_ratingSystemComboBox.DisplayMember = "DisplayName";
			m_ratingComboBox.DisplayMember = "DisplayName";

			// Each entry's position equals its level, so ParentalControlLevel can return
			// SelectedIndex directly.
			string[] controlLevels = {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11"};
			m_parentalControlComboBox.Items.AddRange(controlLevels);
			m_parentalControlComboBox.SelectedIndex = 1;
            		m_minAgeTextBox.Text = "0";
			if (item != null)
			{
				Initialise(item);
			}
			else
			{
				m_parentalControlComboBox.SelectedIndex = 1;
				m_countryComboBox.SelectedIndex = 0;
				// A new row starts with an empty descriptor list rather than null, so
				// ContentDescriptorCodes returns an empty list.
				m_contentDescriptorIndices = new List<int>();
			}
		}

		/// <summary>
		/// Order matters: setting the country fires the country handler, which fills the system
		/// list; selecting the system fills the rating list, which the rating search needs.
		/// Descriptors come last because the system handler clears them.
		/// </summary>
		private void Initialise(AgeRatingDataItem item)
		{
			if (item.Default == true)
			{
				m_countryComboBox.SelectedIndex = 0;
			}
			else
			{
				m_countryComboBox.SelectedItem = AgeRatingResources.GetCountryByCode(item.CountryCode);
			}

			if (item.RatingSystem != null)
			{
				if (AgeRatingResources.RatingSystems.ContainsKey(item.RatingSystem))
				{
					m_ratingSystemComboBox.SelectedItem = AgeRatingResources.RatingSystems[item.RatingSystem];
				}
				else
				{
					// A system name missing from the loaded resources falls back to index 0, the "
					// None" entry.
					m_ratingSystemComboBox.SelectedIndex = 0;
				}
			}
			else
			{
				m_ratingSystemComboBox.SelectedIndex = -1;
			}

			// Matches on rating Name; with no match the rating box keeps no selection, which the
			// Rating property can then report as omitted.
			for (int i = 0; i < m_ratingComboBox.Items.Count; i++)
			{
				Rating rating = m_ratingComboBox.Items[i] as Rating;
				if (rating.Name == item.Rating)
				{
					m_ratingComboBox.SelectedIndex = i;
					break;
				}
			}
			
			string minAge = string.Empty;
            if (item.MinimumAge != null)
			{
                minAge = item.MinimumAge.ToString();
			}
			
			m_minAgeTextBox.Text = minAge;
			
			// -1 clears the selection, so ParentalControlLevel reads null; a stored level must be
			// 0 to 11.
			int parentalLevel = -1;
			if (item.ParentalControlLevel != null)
			{
				parentalLevel = (int)item.ParentalControlLevel;
			}
			m_parentalControlComboBox.SelectedIndex = parentalLevel;
	
			string descriptors = "";
			if (item.ContentDescriptors != null)
			{
				// Left null when the item has no descriptors, which ContentDescriptorCodes reports
				// as null.
				m_contentDescriptorIndices = new List<int>();
				
				foreach (string code in item.ContentDescriptors)
				{
					string descriptor = AgeRatingResources.GetDescriptorFromCode(code);
					if (descriptor != null)
					{
						// Codes are system name, underscore, index; a code whose descriptor or
						// index cannot be resolved is skipped.
						int index = AgeRatingResources.GetDescriptorIndexFromCode(code);
						if (index != -1)
						{
							descriptors += descriptor + ", ";
							m_contentDescriptorIndices.Add(index);
						}
					}
				}
				// Example: descriptors A and B give "A, B, ", trimmed to "A, B," and then to "A,
				// B".
				descriptors = descriptors.TrimEnd();
				m_contentDescriptorTextBox.Text = descriptors.TrimEnd(',');
			}
			
			m_additionalDataTextBox.Text = item.AdditionalData;
		}

		private void m_countryComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            		// Set only while the system handler rewrites the All entry, so that rewrite
            		// does not rebuild the system list.
            		if (m_bSuspendComboBoxUpdates == true)
            		{
                		return;
            		}
			ComboBox cb = sender as ComboBox;
			Country country = cb.SelectedItem as Country;
			if (country != null)
			{
				m_ratingSystemComboBox.Items.Clear();
				m_ratingSystemComboBox.Items.Add(" None");
				m_ratingSystemComboBox.Items.AddRange(country.RatingSystems.ToArray());
			}
			else
			{
				// The All entry is selected, so every loaded system is offered.
				RatingSystem[] systems = new RatingSystem[AgeRatingResources.RatingSystems.Count];
				AgeRatingResources.RatingSystems.Values.CopyTo(systems, 0);
				m_ratingSystemComboBox.Items.Clear();
				m_ratingSystemComboBox.Items.Add(" None");
				m_ratingSystemComboBox.Items.AddRange(systems);
			}

			// Selecting index 0 fires the system handler, which empties the rating list and clears
			// the descriptors.
			m_ratingSystemComboBox.SelectedIndex = 0;
			cb.BackColor = System.Drawing.Color.White;

			m_parentForm.UpdateSummaryPanel();
		}

		private void m_ratingSystemComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            		if (m_bSuspendComboBoxUpdates == true)
            		{
                		return;
            		}
			ComboBox cb = sender as ComboBox;
			RatingSystem ratingSystem = cb.SelectedItem as RatingSystem;

			m_ratingComboBox.Items.Clear();
			if (ratingSystem != null)
			{
				m_ratingComboBox.Items.AddRange(ratingSystem.Ratings.ToArray());
				// Keeps the country handler from running if replacing item 0 raises its
				// SelectedIndexChanged, which would rebuild this list and lose the chosen system.
				m_bSuspendComboBoxUpdates = true;
				m_countryComboBox.Items[0] = "All " + ratingSystem.DisplayName;
				m_countryComboBox.BackColor = System.Drawing.Color.White;
				m_bSuspendComboBoxUpdates = false;
			}
			else
			{
				if (m_countryComboBox.Items[0].ToString() != "All")
				{
					m_countryComboBox.Items[0] = "All";
				}
				m_countryComboBox.BackColor = System.Drawing.Color.White;
			}
			
			// changing the system should always clear the descriptors
			if (m_contentDescriptorIndices != null)
			{
				m_contentDescriptorIndices.Clear();
				m_contentDescriptorTextBox.Text = "";
			}
			
			cb.BackColor = System.Drawing.Color.White;
			
			m_parentForm.UpdateSummaryPanel();
		}
		
		public string CountryCode
		{
			get
			{
				Country c = m_countryComboBox.SelectedItem as Country;
				if (c != null)
				{
					return c.Code;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Three states: null when nothing is selected, empty string for index 0 (" None"),
		/// otherwise the system's Name.
		/// </summary>
		public string RatingSystem
		{
			get
			{
				RatingSystem system = m_ratingSystemComboBox.SelectedItem as RatingSystem;
				if (m_ratingSystemComboBox.SelectedIndex == 0)
				{
					return string.Empty;
				}
				else if (system != null)
				{
					return system.Name;
				}
				return null;
			}
		}
		
		public string RatingSystemDisplayName
		{
			get
			{
				if (m_ratingSystemComboBox.SelectedItem != null)
				{
					RatingSystem system = m_ratingSystemComboBox.SelectedItem as RatingSystem;
					if (m_ratingSystemComboBox.SelectedIndex == 0)
					{
						return string.Empty;
					}
					else if (system != null)
					{
						return system.DisplayName;
					}
					return null;
				}
				return null;
			}
		}
		
		/// <summary>
		/// A selected rating gives its Name. With no selection, null is returned only when the
		/// bound item has this same system and stored no rating, meaning it was omitted; every
		/// other case gives an empty string, which IsDataValid reports as a missing rating.
		/// </summary>
		public string Rating
		{
			get
			{
				if (m_ratingComboBox.SelectedItem != null)
				{
					Rating r = m_ratingComboBox.SelectedItem as Rating;
					return r.Name;
				}
				else
				{
					RatingSystem ratingSystem = m_ratingSystemComboBox.SelectedItem as RatingSystem;
					if (ratingSystem == null)	// None specified now
					{
						return string.Empty;
					}
					if (BoundAgeRatingData != null && BoundAgeRatingData.RatingSystem == ratingSystem.Name && BoundAgeRatingData.Rating == null)	// omitted
					{
						return null;
					}
				}
				return string.Empty;
			}
		}

		public string RatingDisplayName
		{
			get
			{
				if (m_ratingComboBox.SelectedItem != null)
				{
					Rating r = m_ratingComboBox.SelectedItem as Rating;
					return r.DisplayName;
				}
				return null;
			}
		}

		/// <summary>
		/// Example: "" gives null and "16" gives 16.
		/// </summary>
		public int? MinimumAge
		{
			get
			{
				int a = 0;
				bool b = int.TryParse(m_minAgeTextBox.Text, out a);
				if (b == false)
				{
					return null;
				}
				return a;
			}
		}
		
		public int? ParentalControlLevel
		{
			get
			{
				if (m_parentalControlComboBox.SelectedItem != null)
				{
					return m_parentalControlComboBox.SelectedIndex;
				}
				return null;
			}
		}

		/// <summary>
		/// Rebuilds codes in the form Initialise parses; system "SYS" with indices 0 and 3 gives
		/// "SYS_0" and "SYS_3".
		/// </summary>
		public List<string> ContentDescriptorCodes
		{
			get
			{
				if (m_contentDescriptorIndices == null)
				{
					return null;
				}
				List<string> l = new List<string>();
				foreach(int index in m_contentDescriptorIndices)
				{
					l.Add(RatingSystem + "_" + index);
				}
				return l;
			}
		}

		public string AdditionalData
		{
			get
			{
				// Modified turns true once the user edits the box, so an untouched empty box reads
				// null while one the user cleared reads an empty string.
				if (m_additionalDataTextBox.Text == string.Empty && m_additionalDataTextBox.Modified == false)
				{
					return null;
				}
				else
				{
					return m_additionalDataTextBox.Text;
				}
			}
		}
		
		public AgeRatingDataItem BoundAgeRatingData
		{
			get
			{
				return m_ageRatingDataItem;
			}
		}

		private void m_ratingComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clears the red marking that IsDataValid puts on this box.
			m_ratingComboBox.BackColor = System.Drawing.Color.White;
			
			m_parentForm.UpdateSummaryPanel();
		}

		private void m_removeButton_Click(object sender, EventArgs e)
		{
			// Read before removal, because a detached control has no ParentForm.
			AgeRatingForm parentForm = ParentForm as AgeRatingForm;
			Parent.Controls.Remove(this);

			parentForm.UpdateSummaryPanel();
		}

		private void m_contentDescriptorTextBox_Click(object sender, EventArgs e)
		{
			// Descriptors belong to a system, so nothing opens while no system or " None" is
			// chosen.
			if (string.IsNullOrEmpty(RatingSystem))
			{
				return;
			}
			
			if (m_contentDescriptorIndices == null)
			{
				m_contentDescriptorIndices = new List<int>();
			}
			// The dialog gets this same list instance; after OK the text is rebuilt from whatever
			// indices the list then holds.
			ContentDescriptorForm cdForm = new ContentDescriptorForm(RatingSystem, m_contentDescriptorIndices);
			if (cdForm.ShowDialog() == DialogResult.OK)
			{
				List<string> descriptors = AgeRatingResources.GetDescriptorsForSystem(RatingSystem);
				string d = "";
				foreach (int index in m_contentDescriptorIndices)
				{
					d += descriptors[index] + ", ";
				}
				d = d.TrimEnd();
				m_contentDescriptorTextBox.Text = d.TrimEnd(',');
			}
		}

		/// <summary>
		/// Returns null when valid. Checks run only when a real system is chosen: an empty Rating
		/// is an error, and a null Rating defers to the original data. Any error paints the rating
		/// box red.
		/// </summary>
		public string IsDataValid(Dictionary<string, IAgeRatingData> originalAgeRatingData)
		{
			string error = null;
			if (string.IsNullOrEmpty(RatingSystem) == false)
			{
				if (Rating == string.Empty)
				{
					error = string.Format("The rating was not set for the age rating item '{0}'\n", m_countryComboBox.Text);
				}
				else if (BoundAgeRatingData != null && Rating == null)
				{
					error = IsOriginalDataValid(originalAgeRatingData);
				}
			}
			
			if (error != null)
			{
				m_ratingComboBox.BackColor = System.Drawing.Color.Red;
			}
			
			return error;
		}
		
		/// <summary>
		/// Adds one line for each original item with this row's country code and system whose
		/// rating Name is not in the current rating list; += on a null string yields just the
		/// appended text, so null means no problems.
		/// </summary>
		private string IsOriginalDataValid(Dictionary<string, IAgeRatingData> originalAgeRatingData)
		{
			string error = null;
			foreach (string countryName in originalAgeRatingData.Keys)
			{
				IAgeRatingData data = originalAgeRatingData[countryName];
				foreach (AgeRatingDataItem item in data.AgeRatingData)
				{
					if (item.CountryCode == CountryCode && item.RatingSystem == RatingSystem)
					{
						bool found = false;
						for(int i = 0; i < m_ratingComboBox.Items.Count; i++)
						{
							Rating itemRating = m_ratingComboBox.Items[i] as Rating;
							if (itemRating.Name == item.Rating)
							{
								found = true;
								break;
							}
						}
						if (found == false)
						{
							error += string.Format("{0}: {1} is set to the invalid rating {2}\n",  countryName, m_countryComboBox.Text, item.Rating);
						}
					}
				}
			}
			return error;
		}
		
		/// <summary>
		/// Only rows without a bound item are checked. A data set conflicts if it has an item with
		/// the same country code; for All, whose code is null, the system must match too. The break
		/// limits each data set to one line.
		/// </summary>
		public string GetUserWarnings(Dictionary<string, IAgeRatingData> originalAgeRatingData)
		{
			string error = null;
			if (m_ageRatingDataItem != null)
			{
				return null;
			}

			foreach (string countryName in originalAgeRatingData.Keys)
			{
				IAgeRatingData data = originalAgeRatingData[countryName];
				foreach (AgeRatingDataItem item in data.AgeRatingData)
				{
					bool potentialConflict = false;
					if (CountryCode == item.CountryCode)
					{
						if (string.IsNullOrEmpty(CountryCode))
						{
							if (RatingSystem == item.RatingSystem)
							{
								potentialConflict = true;
							}
						}
						else
						{
							potentialConflict = true;
						}
					}
					if (potentialConflict)
					{
						error += "\n \t - " + countryName + ": " + m_countryComboBox.Text;
						break;
					}
				}
			}
			return error;
		}

		private void m_minAgeTextBox_TextChanged(object sender, EventArgs e)
		{
			m_parentForm.UpdateSummaryPanel();
		}

		private void m_minAgeTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Accepts numeric characters and backspace (8) only.
			if (char.IsNumber(e.KeyChar) == false && e.KeyChar != 8)
			{
				e.Handled = true;
			}
		}
	
		private bool m_bSuspendComboBoxUpdates;
		private AgeRatingForm m_parentForm;
		private AgeRatingDataItem m_ageRatingDataItem;
		/// <summary>
		/// Indices into the current system's descriptor list; null when the bound item carried no
		/// descriptors.
		/// </summary>
		private List<int> m_contentDescriptorIndices;
	
	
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
		    this.m_minAgeTextBox = new System.Windows.Forms.TextBox();
		    this.m_countryComboBox = new System.Windows.Forms.ComboBox();
		    this.label2 = new System.Windows.Forms.Label();
		    this.label3 = new System.Windows.Forms.Label();
		    this.m_ratingSystemComboBox = new System.Windows.Forms.ComboBox();
		    this.m_ratingComboBox = new System.Windows.Forms.ComboBox();
		    this.label4 = new System.Windows.Forms.Label();
		    this.label5 = new System.Windows.Forms.Label();
		    this.label6 = new System.Windows.Forms.Label();
		    this.label7 = new System.Windows.Forms.Label();
		    this.m_parentalControlComboBox = new System.Windows.Forms.ComboBox();
		    this.m_contentDescriptorTextBox = new System.Windows.Forms.TextBox();
		    this.m_additionalDataTextBox = new System.Windows.Forms.TextBox();
		    this.m_removeButton = new System.Windows.Forms.Button();
		    this.SuspendLayout();
		    // 
		    // label1
		    // 
		    this.label1.AutoSize = true;
		    this.label1.Location = new System.Drawing.Point(8, 9);
		    this.label1.Name = "label1";
		    this.label1.Size = new System.Drawing.Size(43, 13);
		    this.label1.TabIndex = 0;
		    this.label1.Text = "Country";
		    // 
		    // m_minAgeTextBox
		    // 
		    this.m_minAgeTextBox.Location = new System.Drawing.Point(594, 6);
		    this.m_minAgeTextBox.Name = "m_minAgeTextBox";
		    this.m_minAgeTextBox.Size = new System.Drawing.Size(37, 20);
		    this.m_minAgeTextBox.TabIndex = 1;
		    this.m_minAgeTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_minAgeTextBox_KeyPress);
		    this.m_minAgeTextBox.TextChanged += new System.EventHandler(this.m_minAgeTextBox_TextChanged);
		    // 
		    // m_countryComboBox
		    // 
		    this.m_countryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.m_countryComboBox.FormattingEnabled = true;
		    this.m_countryComboBox.Location = new System.Drawing.Point(49, 6);
		    this.m_countryComboBox.Name = "m_countryComboBox";
		    this.m_countryComboBox.Size = new System.Drawing.Size(127, 21);
		    this.m_countryComboBox.Sorted = true;
		    this.m_countryComboBox.TabIndex = 3;
		    this.m_countryComboBox.SelectedIndexChanged += new System.EventHandler(this.m_countryComboBox_SelectedIndexChanged);
		    // 
		    // label2
		    // 
		    this.label2.AutoSize = true;
		    this.label2.Location = new System.Drawing.Point(182, 9);
		    this.label2.Name = "label2";
		    this.label2.Size = new System.Drawing.Size(75, 13);
		    this.label2.TabIndex = 4;
		    this.label2.Text = "Rating System";
		    // 
		    // label3
		    // 
		    this.label3.AutoSize = true;
		    this.label3.Location = new System.Drawing.Point(347, 9);
		    this.label3.Name = "label3";
		    this.label3.Size = new System.Drawing.Size(38, 13);
		    this.label3.TabIndex = 5;
		    this.label3.Text = "Rating";
		    // 
		    // m_ratingSystemComboBox
		    // 
		    this.m_ratingSystemComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.m_ratingSystemComboBox.FormattingEnabled = true;
		    this.m_ratingSystemComboBox.Location = new System.Drawing.Point(263, 6);
		    this.m_ratingSystemComboBox.Name = "m_ratingSystemComboBox";
		    this.m_ratingSystemComboBox.Size = new System.Drawing.Size(78, 21);
		    this.m_ratingSystemComboBox.Sorted = true;
		    this.m_ratingSystemComboBox.TabIndex = 6;
		    this.m_ratingSystemComboBox.SelectedIndexChanged += new System.EventHandler(this.m_ratingSystemComboBox_SelectedIndexChanged);
		    // 
		    // m_ratingComboBox
		    // 
		    this.m_ratingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.m_ratingComboBox.FormattingEnabled = true;
		    this.m_ratingComboBox.Location = new System.Drawing.Point(391, 6);
		    this.m_ratingComboBox.Name = "m_ratingComboBox";
		    this.m_ratingComboBox.Size = new System.Drawing.Size(121, 21);
		    this.m_ratingComboBox.TabIndex = 7;
		    this.m_ratingComboBox.SelectedIndexChanged += new System.EventHandler(this.m_ratingComboBox_SelectedIndexChanged);
		    // 
		    // label4
		    // 
		    this.label4.AutoSize = true;
		    this.label4.Location = new System.Drawing.Point(518, 9);
		    this.label4.Name = "label4";
		    this.label4.Size = new System.Drawing.Size(70, 13);
		    this.label4.TabIndex = 8;
		    this.label4.Text = "Minimum Age";
		    // 
		    // label5
		    // 
		    this.label5.AutoSize = true;
		    this.label5.Location = new System.Drawing.Point(637, 9);
		    this.label5.Name = "label5";
		    this.label5.Size = new System.Drawing.Size(111, 13);
		    this.label5.TabIndex = 9;
		    this.label5.Text = "Parental Control Level";
		    // 
		    // label6
		    // 
		    this.label6.AutoSize = true;
		    this.label6.Location = new System.Drawing.Point(46, 36);
		    this.label6.Name = "label6";
		    this.label6.Size = new System.Drawing.Size(100, 13);
		    this.label6.TabIndex = 10;
		    this.label6.Text = "Content Descriptors";
		    // 
		    // label7
		    // 
		    this.label7.AutoSize = true;
		    this.label7.Location = new System.Drawing.Point(410, 36);
		    this.label7.Name = "label7";
		    this.label7.Size = new System.Drawing.Size(79, 13);
		    this.label7.TabIndex = 11;
		    this.label7.Text = "Additional Data";
		    // 
		    // m_parentalControlComboBox
		    // 
		    this.m_parentalControlComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.m_parentalControlComboBox.FormattingEnabled = true;
		    this.m_parentalControlComboBox.Location = new System.Drawing.Point(754, 6);
		    this.m_parentalControlComboBox.Name = "m_parentalControlComboBox";
		    this.m_parentalControlComboBox.Size = new System.Drawing.Size(51, 21);
		    this.m_parentalControlComboBox.TabIndex = 12;
		    // 
		    // m_contentDescriptorTextBox
		    // 
		    this.m_contentDescriptorTextBox.BackColor = System.Drawing.SystemColors.Window;
		    this.m_contentDescriptorTextBox.Location = new System.Drawing.Point(152, 33);
		    this.m_contentDescriptorTextBox.Name = "m_contentDescriptorTextBox";
		    this.m_contentDescriptorTextBox.ReadOnly = true;
		    this.m_contentDescriptorTextBox.Size = new System.Drawing.Size(144, 20);
		    this.m_contentDescriptorTextBox.TabIndex = 13;
		    this.m_contentDescriptorTextBox.Click += new System.EventHandler(this.m_contentDescriptorTextBox_Click);
		    // 
		    // m_additionalDataTextBox
		    // 
		    this.m_additionalDataTextBox.Location = new System.Drawing.Point(495, 33);
		    this.m_additionalDataTextBox.Name = "m_additionalDataTextBox";
		    this.m_additionalDataTextBox.Size = new System.Drawing.Size(155, 20);
		    this.m_additionalDataTextBox.TabIndex = 14;
		    // 
		    // m_removeButton
		    // 
		    this.m_removeButton.Location = new System.Drawing.Point(731, 32);
		    this.m_removeButton.Name = "m_removeButton";
		    this.m_removeButton.Size = new System.Drawing.Size(75, 23);
		    this.m_removeButton.TabIndex = 15;
		    this.m_removeButton.Text = "Remove";
		    this.m_removeButton.UseVisualStyleBackColor = true;
		    this.m_removeButton.Click += new System.EventHandler(this.m_removeButton_Click);
		    // 
		    // AgeRatingItemControl
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		    this.Controls.Add(this.m_removeButton);
		    this.Controls.Add(this.m_additionalDataTextBox);
		    this.Controls.Add(this.m_contentDescriptorTextBox);
		    this.Controls.Add(this.m_parentalControlComboBox);
		    this.Controls.Add(this.label7);
		    this.Controls.Add(this.label6);
		    this.Controls.Add(this.label5);
		    this.Controls.Add(this.label4);
		    this.Controls.Add(this.m_ratingComboBox);
		    this.Controls.Add(this.m_ratingSystemComboBox);
		    this.Controls.Add(this.label3);
		    this.Controls.Add(this.label2);
		    this.Controls.Add(this.m_countryComboBox);
		    this.Controls.Add(this.m_minAgeTextBox);
		    this.Controls.Add(this.label1);
		    this.Name = "AgeRatingItemControl";
		    this.Size = new System.Drawing.Size(815, 60);
		    this.ResumeLayout(false);
		    this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Child controls created by InitializeComponent, which the constructor must call before
		/// filling them.
		/// </summary>
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox m_minAgeTextBox;
		private System.Windows.Forms.ComboBox m_countryComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox m_ratingSystemComboBox;
		private System.Windows.Forms.ComboBox m_ratingComboBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox m_parentalControlComboBox;
		private System.Windows.Forms.TextBox m_contentDescriptorTextBox;
		private System.Windows.Forms.TextBox m_additionalDataTextBox;
		private System.Windows.Forms.Button m_removeButton;
		
	}
}
