/*
 * Dialog for editing a list of age rating entries, with one AgeRatingItemControl per entry in
 * flowLayoutPanel1 and one SummaryItem row per known country in summaryLayoutPanel.
 * UpdateSummaryPanel uses SaveData to copy the controls into a scratch SimpleAgeRatingData. From
 * that copy it fills the country rows and reports duplicates. Save runs four steps in order:
 * duplicate check, per-control validation, an optional overwrite warning, then SaveData into
 * m_data. Setting DialogResult to None keeps the dialog open when a step fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace AgeRating
{
    public class AgeRatingForm : Form
    {
        /// <summary>
        /// Target of the final save. LoadData reads its entries when the form opens, and SaveData
        /// clears and refills its AgeRatingData list.
        /// </summary>
        IAgeRatingData m_data;
        /// <summary>
        /// Passed to each control's IsDataValid and GetUserWarnings. It is null when the second
        /// constructor is used.
        /// </summary>
        Dictionary<string, IAgeRatingData> m_originalAgeRatingData;

        public AgeRatingForm(IAgeRatingData data, Dictionary<string, IAgeRatingData> originalAgeRatingData, string windowTitle,
            string itemTitle, string itemSubTitle, string saveButtonText)
        {
            InitializeComponent();
            Text = windowTitle;
            itemTitleText.Text = itemTitle;
            itemSubTitleText.Text = itemSubTitle;
            SaveButton.Text = saveButtonText;
            // Sorts AgeRatingResources.Countries in place by name before the summary rows are
            // built, so the rows appear in alphabetical order.
            AgeRatingResources.Countries.Sort(CompareCountries);
            m_data = data;
            m_originalAgeRatingData = originalAgeRatingData;
            // Order matters: the entry controls and the summary rows must both exist before
            // UpdateSummaryPanel reads the one and fills the other.
            LoadData();            
            InitialiseSummaryPanel();
            UpdateSummaryPanel();
        }

        /// <summary>
        /// Same as the other constructor, but with no original data, so validation and warnings
        /// receive null.
        /// </summary>
        public AgeRatingForm(IAgeRatingData data, string windowTitle, string itemTitle, string itemSubTitle, 
            string saveButtonText)
        {
            InitializeComponent();
            Text = windowTitle;
            itemTitleText.Text = itemTitle;
            itemSubTitleText.Text = itemSubTitle;
            SaveButton.Text = saveButtonText;
            AgeRatingResources.Countries.Sort(CompareCountries);
            m_data = data;
            m_originalAgeRatingData = null;
            LoadData();
            InitialiseSummaryPanel();
            UpdateSummaryPanel();
        }

        /// <summary>
        /// Orders countries by Name using string.CompareTo, which compares culture-sensitively.
        /// </summary>
        private static int CompareCountries(Country x, Country y)
        {
            return x.Name.CompareTo(y.Name);
        }

        #region GUI Handlers
        /// <summary>
        /// A null record gives a control with no bound data, so SaveData copies no owners for it.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
			AgeRatingItemControl A = new AgeRatingItemControl(null, this);
			flowLayoutPanel1.Controls.Add(A);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // The returned flag is true when there are no duplicates, so the save stops when it is
            // false. The call also refreshes the summary panel.
            bool duplicates = UpdateSummaryPanel(); //verify whether we can save this data
            if (!duplicates)
            {
                MessageBox.Show("Please remove duplicate entries", "Error", MessageBoxButtons.OK);
                DialogResult = DialogResult.None;
                return;
            }


            // IsAllDataValid returns null when every control passes; otherwise it returns the
            // joined messages of the failing controls.
            string results = IsAllDataValid(); //perform basic data validation
            if (results != null)
            {
                MessageBox.Show(results, "Error", MessageBoxButtons.OK); 
                DialogResult = DialogResult.None;

            }
            else
            {
                string userWarning = GetUserWarnings();
                // Defaults to Yes, so the save goes ahead without a prompt when there are no
                // warnings. Answering No sets no DialogResult, so the form stays open.
                DialogResult userResults = DialogResult.Yes;
                if (!string.IsNullOrEmpty(userWarning))
                {
                    string message = string.Format("Warning the following age rating data will be overwritten: \n{0} \n\n Do you still wish to proceed with the save?", userWarning);
                    userResults = MessageBox.Show(message, "Warning", MessageBoxButtons.YesNo); 
                }

                if (userResults == DialogResult.Yes)
                {
                    SaveData(m_data);
                    DialogResult = DialogResult.OK;
                }                
            }
        }
        #endregion

        #region Data Management, Sorting and Storage
        /// <summary>
        /// Creates one entry control per record, in list order, and binds each record to its
        /// control.
        /// </summary>
        private void LoadData()
        {
			AgeRatingItemControl A;
            foreach (AgeRatingDataItem record in m_data.AgeRatingData)
            {
                A = new AgeRatingItemControl(record, this);
				flowLayoutPanel1.Controls.Add(A);
            }
        }

        /// <summary>
        /// Rebuilds data.AgeRatingData from the entry controls: the list is cleared, each
        /// AgeRatingItemControl becomes a new AgeRatingDataItem, and the result is sorted. Children
        /// of other types are skipped. Both the real save and the scratch copy in
        /// UpdateSummaryPanel use this.
        /// </summary>
        private void SaveData(IAgeRatingData data)
        {
            data.AgeRatingData.Clear();

			AgeRatingItemControl C;
			AgeRatingDataItem A;
            foreach (Control aC in flowLayoutPanel1.Controls)
            {
				C = aC as AgeRatingItemControl;
				if (C != null)
				{
					A = new AgeRatingDataItem();
					// A null code leaves CountryCode unset and marks the item Default directly. A
					// non-null code goes through the CountryCode setter, which turns "" into null
					// and sets Default to true.
					if (C.CountryCode != null)
					{
						A.CountryCode = C.CountryCode;
					}
					else
					{
						A.Default = true;
					}
					if (C.BoundAgeRatingData != null)
					{
						// The new item takes the same Owners list object as the bound record, so
						// the link back to where the data came from carries over.
						A.Owners = C.BoundAgeRatingData.Owners;
					}
					A.RatingSystem = C.RatingSystem;
					A.DisplayedRatingSystem = C.RatingSystemDisplayName;
					A.Rating = C.Rating;
					A.DisplayedRating = C.RatingDisplayName;
					A.MinimumAge = C.MinimumAge;
					A.ParentalControlLevel = C.ParentalControlLevel;
					A.ContentDescriptors = C.ContentDescriptorCodes;
					A.AdditionalData = C.AdditionalData;
					data.AgeRatingData.Add(A);
				}
            }
            // List.Sort is not stable, so items that compare equal may change order. The result
            // puts defaults without a rating system first, then defaults with one, then country
            // entries.
            data.AgeRatingData.Sort(CompareAgeRatingData);
        }
        #endregion

        #region Summary Panel management and time
        /// <summary>
        /// Adds one blank row per country. UpdateSummaryPanel later finds a row by the country name
        /// stored here.
        /// </summary>
        private void InitialiseSummaryPanel()
        {
			SummaryItem SI;
            foreach (Country C in AgeRatingResources.Countries)
            {
                SI = new SummaryItem();
                SI.Country = C.Name;
                SI.Summary = "";
                SI.MinAgeStatus = "";
				summaryLayoutPanel.Controls.Add(SI);
            }
        }

        /// <summary>
        /// Starts from null and appends each control's message; appending to null yields just that
        /// message. The result stays null only when no control reports a problem.
        /// </summary>
        public string IsAllDataValid()
        {
            string results = null;
			AgeRatingItemControl C;
			foreach (Control aC in flowLayoutPanel1.Controls)
            {
				C = aC as AgeRatingItemControl;
				string result = C.IsDataValid(m_originalAgeRatingData);
                if (result != null)
                {
                    results += result;
                }
            }
            return results;
        }

        //shows a summary of all the data that will be saved. Returns true if there are no duplicates.
        public bool UpdateSummaryPanel()
        {
            // Works on a scratch copy, so building the summary leaves m_data untouched.
            SimpleAgeRatingData data = new SimpleAgeRatingData();
            SaveData(data);

            // ratings_systems holds the systems already used by default entries, with "None"
            // standing for a default entry that has no system. countries holds the codes of
            // country entries. A second occurrence in either list counts as a duplicate.
            IList<string> ratings_systems = new List<string>();
            IList<string> countries = new List<string>();
            bool foundDuplicates = false;

			string msg;
			SummaryItem SSI;
			// Clears every row first, so rows that no entry matches end up blank.
			foreach (Control aC in summaryLayoutPanel.Controls)
			{
				SSI = aC as SummaryItem;
				if (SSI != null)
				{
					SSI.Summary = "";
					SSI.MinAgeStatus = "";
					SSI.CurrentSystem = null;
				}
			}

			RatingSystem RS;
			SummaryItem SI;
			foreach (AgeRatingDataItem aRD in data.AgeRatingData)
			{
				// First pass: each default entry applies its rating system to every country listed
				// by that system.
				if (aRD.Default)
				{
					if (!string.IsNullOrEmpty(aRD.RatingSystem))
					{
						if (ratings_systems.Contains(aRD.RatingSystem))
						{
							foundDuplicates = true;
							// A repeated system shows #### in place of the rating but is still
							// applied to the rows below.
							msg = aRD.DisplayedRatingSystem + " : ####";
						}
						else
						{
							ratings_systems.Add(aRD.RatingSystem);
							msg = aRD.DisplayedRatingSystem + " : " + aRD.DisplayedRating;
						}

						RS = AgeRatingResources.RatingSystems[aRD.RatingSystem];
						foreach (Control aC in summaryLayoutPanel.Controls)
						{
							SI = aC as SummaryItem;
							if (SI != null)
							{
								RatingSystem CurrentSI = SI.CurrentSystem;
								Country country = AgeRatingResources.GetCodeByCountry(SI.Country);

								if (RS.Countries.Contains(country.Code))
								{
									if (CurrentSI != null)
									{
										//check which one has greater priority
										int a = country.RatingSystems.IndexOf(CurrentSI);
										int b = country.RatingSystems.IndexOf(RS);
										// The system that comes later in the country's
										// RatingSystems list wins, and a tie goes to the newer
										// entry. Example: a country has systems [P, Q] and its row
										// shows Q (a = 1). A default entry for P gives b = 0,
										// which is less than 1, so Q stays.
										if (b >= a)
										{
											SI.CurrentSystem = RS;
											SI.Summary = msg;
											SI.MinAgeStatus = aRD.MinimumAge.ToString();
										}
									}
									else
									{
										SI.CurrentSystem = RS;
										SI.Summary = msg;
										SI.MinAgeStatus = aRD.MinimumAge.ToString();
									}
								}
							}
						}
					}
					else
					{
						// A default entry with no system counts once, as "None". It sets only the
						// minimum age, and it does so on every row, leaving the summary text as it
						// was.
						if (ratings_systems.Contains("None"))
						{
							foundDuplicates = true;
						}
						else
						{
							ratings_systems.Add("None");
						}
						foreach (Control aC in summaryLayoutPanel.Controls)
						{
							SI = aC as SummaryItem;
							if (SI != null)
							{
								SI.MinAgeStatus = aRD.MinimumAge.ToString();
							}
						}
					}
				}
			}

			Country Co;
			SummaryItem SSI2;
			// This second pass runs after all default entries, so a country entry overwrites
			// whatever a default entry wrote on its country's row.
			foreach (AgeRatingDataItem aRD in data.AgeRatingData)
			{
				if (!aRD.Default)
				{
					if (!string.IsNullOrEmpty(aRD.RatingSystem))
					{
						Co = AgeRatingResources.GetCountryByCode(aRD.CountryCode);
						// Each country code may appear only once among country entries. A repeat
						// writes " #### : ####" on that country's row.
						if (countries.Contains(aRD.CountryCode))
						{
							foundDuplicates = true;
							msg = " #### : ####";
						}
						else
						{
							countries.Add(aRD.CountryCode);
							msg = aRD.DisplayedRatingSystem + " : " + aRD.DisplayedRating;
						}
						foreach (Control aC in summaryLayoutPanel.Controls)
						{
							SSI2 = aC as SummaryItem; 
							if (SSI2 != null)
							{
								// Rows are matched by name, which is why the code was first mapped
								// to its Country.
								if (Co.Name == SSI2.Country)
								{
									SSI2.Summary = msg;
									SSI2.MinAgeStatus = aRD.MinimumAge.ToString();
								}
							}
						}
					}
					else
					{
						// Without a rating system, only the minimum age on the country's row
						// changes.
						Co = AgeRatingResources.GetCountryByCode(aRD.CountryCode);
						if (countries.Contains(aRD.CountryCode))
						{
							foundDuplicates = true;
						}
						else
						{
							countries.Add(aRD.CountryCode);
						}
						foreach (Control aC in summaryLayoutPanel.Controls)
						{
							SSI2 = aC as SummaryItem;
							if (SSI2 != null)
							{
								if (Co.Name == SSI2.Country)
								{
									SSI2.MinAgeStatus = aRD.MinimumAge.ToString();
								}
							}
						}
					}
				}
			}

			// Inverted, so true means no duplicates were found.
			return !foundDuplicates;
        }
        #endregion

        /// <summary>
        /// Groups items in this order: no country and no system; no country with a system; any item
        /// with a country. Items in the same group compare as 0. Example: a default entry with a
        /// system against one without returns 1, so the one without sorts first.
        /// </summary>
        public int CompareAgeRatingData(AgeRatingDataItem x, AgeRatingDataItem y)
        {
            if (x.CountryCode == null && y.CountryCode == null)
            {
                if (x.RatingSystem != null && y.RatingSystem == null)
                    return 1;
                else if (x.RatingSystem == null && y.RatingSystem != null)
                    return -1;
                else
                    return 0;
            }
            else if (x.CountryCode == null && y.CountryCode != null)
                return -1;
            else if (x.CountryCode != null && y.CountryCode == null)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Collects warnings from each entry control only when the original data holds more than
        /// one entry. Otherwise it returns null, which the caller treats as no warning.
        /// </summary>
        private string GetUserWarnings()
        {
            string results = null;
            if ((m_originalAgeRatingData != null) && (m_originalAgeRatingData.Count > 1))
            {
				AgeRatingItemControl C;
				foreach (Control aC in flowLayoutPanel1.Controls)
                {
                    C = aC as AgeRatingItemControl;
                    results += C.GetUserWarnings(m_originalAgeRatingData);
                }                
            }
            return results;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button AddNewButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.TextBox itemTitleText;
        private System.Windows.Forms.TextBox itemSubTitleText;
        private System.Windows.Forms.Button AbortButton;
        private System.Windows.Forms.FlowLayoutPanel summaryLayoutPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.SplitContainer splitContainer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a horizontal split: the entry list, title boxes and buttons on top, and the
        /// per-country summary below. SaveButton is the AcceptButton, so Enter triggers the save
        /// checks. AbortButton, whose DialogResult is Cancel, is the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.SaveButton = new System.Windows.Forms.Button();
            this.AddNewButton = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.itemTitleText = new System.Windows.Forms.TextBox();
            this.itemSubTitleText = new System.Windows.Forms.TextBox();
            this.AbortButton = new System.Windows.Forms.Button();
            this.summaryLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(515, 4);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(170, 23);
            this.SaveButton.TabIndex = 0;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // AddNewButton
            // 
            this.AddNewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AddNewButton.Location = new System.Drawing.Point(3, 4);
            this.AddNewButton.Name = "AddNewButton";
            this.AddNewButton.Size = new System.Drawing.Size(116, 23);
            this.AddNewButton.TabIndex = 1;
            this.AddNewButton.Text = "Add Entry";
            this.AddNewButton.UseVisualStyleBackColor = true;
            this.AddNewButton.Click += new System.EventHandler(this.button2_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 55);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(864, 240);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // itemTitleText
            // 
            this.itemTitleText.BackColor = System.Drawing.SystemColors.Control;
            this.itemTitleText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.itemTitleText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.itemTitleText.Location = new System.Drawing.Point(3, 3);
            this.itemTitleText.Multiline = true;
            this.itemTitleText.Name = "itemTitleText";
            this.itemTitleText.ReadOnly = true;
            this.itemTitleText.Size = new System.Drawing.Size(843, 20);
            this.itemTitleText.TabIndex = 6;
            this.itemTitleText.Text = "Item title";
            // 
            // itemSubTitleText
            // 
            this.itemSubTitleText.BackColor = System.Drawing.SystemColors.Control;
            this.itemSubTitleText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.itemSubTitleText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.itemSubTitleText.Location = new System.Drawing.Point(3, 29);
            this.itemSubTitleText.Multiline = true;
            this.itemSubTitleText.Name = "itemSubTitleText";
            this.itemSubTitleText.ReadOnly = true;
            this.itemSubTitleText.Size = new System.Drawing.Size(843, 20);
            this.itemSubTitleText.TabIndex = 7;
            this.itemSubTitleText.Text = "Item subtitle";
            // 
            // AbortButton
            // 
            this.AbortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.AbortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AbortButton.Location = new System.Drawing.Point(691, 4);
            this.AbortButton.Name = "AbortButton";
            this.AbortButton.Size = new System.Drawing.Size(170, 23);
            this.AbortButton.TabIndex = 8;
            this.AbortButton.Text = "Cancel";
            this.AbortButton.UseVisualStyleBackColor = true;
            // 
            // summaryLayoutPanel
            // 
            this.summaryLayoutPanel.AutoScroll = true;
            this.summaryLayoutPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.summaryLayoutPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.summaryLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.summaryLayoutPanel.Name = "summaryLayoutPanel";
            this.summaryLayoutPanel.Padding = new System.Windows.Forms.Padding(10, 10, 0, 0);
            this.summaryLayoutPanel.Size = new System.Drawing.Size(864, 321);
            this.summaryLayoutPanel.TabIndex = 9;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.SaveButton);
            this.panel1.Controls.Add(this.AddNewButton);
            this.panel1.Controls.Add(this.AbortButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 295);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(864, 30);
            this.panel1.TabIndex = 10;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.itemTitleText);
            this.panel2.Controls.Add(this.itemSubTitleText);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(864, 55);
            this.panel2.TabIndex = 11;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.flowLayoutPanel1);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            this.splitContainer1.Panel2.Controls.Add(this.summaryLayoutPanel);
            this.splitContainer1.Size = new System.Drawing.Size(864, 650);
            this.splitContainer1.SplitterDistance = 325;
            this.splitContainer1.TabIndex = 12;
            // 
            // AgeRatingForm
            // 
            this.AcceptButton = this.SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.AbortButton;
            this.ClientSize = new System.Drawing.Size(864, 650);
            this.ControlBox = false;
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(605, 655);
            this.Name = "AgeRatingForm";
            this.Text = "AgeRatingForm";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
