/*
 * Shows a header panel for one object. The author, version and company text boxes are bound to
 * properties that read and write string values of the object's "header" component, and the Edit
 * button opens the thumbnail editor for the same object. Attach loads the object and its header
 * component, then sets up the bindings; if either is missing, the panel is hidden and disabled.
 * Name and description are exposed both as raw values and as localised text, but only the three
 * header fields are bound here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Home.Core;
using Home.Dcc.Object;
using Home.Editors;
using Home.Object;

namespace Home.Object.Controls.Facade
{
	public class HeaderFacade : UserControl, IObjectFacade
	{
		#region Bindings
		/// <summary>
		/// Get/set the object name or null if not found
		/// </summary>
		public string NameRef
		{
			get
			{
				return SafeObjectAccess.SafeGetComponentString(_headerComponent, "name", "*Name not found*");
			}
			set
			{
				SafeObjectAccess.SafeSetComponentString(_headerComponent, "name", value);
			}
		}

		/// <summary>
		/// Get the object name (loc) or null if not found
		/// </summary>
		public string NameLoc
		{
			get
			{
				// Looks up the translation of the current NameRef value for this object, with "No
				// translation found" passed as the fallback.
				return SafeObjectAccess.SafeGetLocalisedString(NameRef, _objectDef, "No translation found");
			}
		}

		/// <summary>
		/// Get/set the object description or null if not found
		/// </summary>
		public string DescRef
		{
			get
			{
				return SafeObjectAccess.SafeGetComponentString(_headerComponent, "description", "*Description not found*");
			}
			set
			{
				SafeObjectAccess.SafeSetComponentString(_headerComponent, "description", value);
			}
		}

		/// <summary>
		/// Get the object description (loc) or null if not found
		/// </summary>
		public string DescLoc
		{
			get
			{
				return SafeObjectAccess.SafeGetLocalisedString(DescRef, _objectDef, "No translation found");
			}
		}

		/// <summary>
		/// Get/set the header version or null if not found
		/// </summary>
		public string HeaderVersion
		{
			get
			{
				// Initialise binds to these property names as strings, so renaming one breaks its
				// text box binding.
				return SafeObjectAccess.SafeGetComponentString(_headerComponent, "object_version", "*object_version not found*");
			}
			set
			{
				SafeObjectAccess.SafeSetComponentString(_headerComponent, "object_version", value);
			}
		}

		/// <summary>
		/// Get/set the header author or null if not found
		/// </summary>
		public string HeaderAuthor
		{
			get
			{
				return SafeObjectAccess.SafeGetComponentString(_headerComponent, "author", "*author not found*");
			}
			set
			{
				SafeObjectAccess.SafeSetComponentString(_headerComponent, "author", value);
			}
		}

		/// <summary>
		/// Get/set the header company or null if not found
		/// </summary>
		public string HeaderCompany
		{
			get
			{
				return SafeObjectAccess.SafeGetComponentString(_headerComponent, "company", "*company not found*");
			}
			set
			{
				SafeObjectAccess.SafeSetComponentString(_headerComponent, "company", value);
			}
		}
		#endregion // Bindings

		public HeaderFacade()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initialisation of the bindings for the other components on the form
		/// </summary>
		internal void Initialise()
		{
			// Property names are given as strings and must match the properties above. Adding a
			// second Text binding to the same box throws, so existing bindings are cleared first.
			versionTextBox.DataBindings.Clear();
			authorTextBox.DataBindings.Clear();
			companyTextBox.DataBindings.Clear();
			// Each Binding links a box's Text to a property of this control, so edits in the box
			// go through the setter into the header component.
			versionTextBox.DataBindings.Add(new Binding("Text",
				this, "HeaderVersion"));
			authorTextBox.DataBindings.Add(new Binding("Text",
				this, "HeaderAuthor"));
			companyTextBox.DataBindings.Add(new Binding("Text",
				this, "HeaderCompany"));
		}

		private bool InitializeMembers(Uuid uuid)
		{
			// The object is fetched by id; a missing object, or one without a "header" component,
			// makes Attach hide the panel.
			_objectDef = ObjectManager.Instance.GetObject(uuid);
			if (_objectDef == null)
			{
				return false;
			}

			if (!_objectDef.Components.ContainsKey("header"))
			{
				return false;
			}

			_headerComponent = _objectDef.Components["header"];
			return true;
		}

		void IObjectFacade.Attach(Uuid uuid, SceneInfo sceneInfo)
		{
			if (!InitializeMembers(uuid))
			{
				Enabled = false;
				Visible = false;
				return;
			}

			// Bindings are created only after the header component is known, because the bound
			// getters read it.
			Initialise();

			// The id is kept only on success; the Edit button uses it to fetch the object again.
			_uuid = uuid;
		}

		#region Bindings

		/// <summary>
		/// Set by InitializeMembers; the bound properties read _headerComponent.
		/// </summary>
		private ObjectComponent _headerComponent;
		private IObjectDef _objectDef;
		private Uuid _uuid;

		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Fetches the object afresh from ObjectManager by the stored id rather than reusing
			// _objectDef.
			ThumbnailHelper.LaunchThumbnailEditor(Home.Object.ObjectManager.Instance.GetObject(_uuid));
		}

		#region Clean-up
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

		#endregion // Clean_up

		#region Component Designer generated code

		private IContainer components;
		private TextBox authorTextBox;
		private TextBox versionTextBox;
		private TextBox companyTextBox;
		private Label authorLabel;
		private Label versionLabel;
		private Label companyLabel;
		private Label thumbnailsLabel;
		private Button button1;
		private GroupBox groupBox1;

		private void InitializeComponent()
		{
			this.authorTextBox = new TextBox();
			this.versionTextBox = new TextBox();
			this.companyTextBox = new TextBox();
			this.authorLabel = new Label();
			this.versionLabel = new Label();
			this.companyLabel = new Label();
			this.thumbnailsLabel = new Label();
			this.button1 = new Button();
			this.groupBox1 = new GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			// authorTextBox
			//
			this.authorTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.authorTextBox.Location = new Point(120, 18);
			this.authorTextBox.Name = "authorTextBox";
			this.authorTextBox.RightToLeft = RightToLeft.No;
			this.authorTextBox.Size = new Size(364, 20);
			this.authorTextBox.TabIndex = 12;
			//
			// versionTextBox
			//
			this.versionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.versionTextBox.Location = new Point(120, 43);
			this.versionTextBox.Name = "versionTextBox";
			this.versionTextBox.RightToLeft = RightToLeft.No;
			this.versionTextBox.Size = new Size(364, 20);
			this.versionTextBox.TabIndex = 13;
			//
			// companyTextBox
			//
			this.companyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.companyTextBox.Location = new Point(120, 68);
			this.companyTextBox.Name = "companyTextBox";
			this.companyTextBox.RightToLeft = RightToLeft.No;
			this.companyTextBox.Size = new Size(364, 20);
			this.companyTextBox.TabIndex = 14;
			//
			// authorLabel
			//
			this.authorLabel.Location = new Point(5, 25);
			this.authorLabel.Name = "authorLabel";
			this.authorLabel.Size = new Size(100, 13);
			this.authorLabel.TabIndex = 15;
			this.authorLabel.Text = "Author";
			//
			// versionLabel
			//
			this.versionLabel.Location = new Point(5, 50);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new Size(100, 13);
			this.versionLabel.TabIndex = 16;
			this.versionLabel.Text = "Version";
			//
			// companyLabel
			//
			this.companyLabel.Location = new Point(5, 75);
			this.companyLabel.Name = "companyLabel";
			this.companyLabel.Size = new Size(100, 13);
			this.companyLabel.TabIndex = 17;
			this.companyLabel.Text = "Company";
			//
			// thumbnailsLabel
			//
			this.thumbnailsLabel.Location = new Point(5, 100);
			this.thumbnailsLabel.Name = "thumbnailsLabel";
			this.thumbnailsLabel.Size = new Size(100, 13);
			this.thumbnailsLabel.TabIndex = 18;
			this.thumbnailsLabel.Text = "Thumbnails";
			//
			// button1
			//
			this.button1.Location = new Point(120, 94);
			this.button1.Name = "button1";
			this.button1.RightToLeft = RightToLeft.No;
			this.button1.Size = new Size(55, 23);
			this.button1.TabIndex = 19;
			this.button1.Text = "Edit ...";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			//
			// groupBox1
			//
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.authorTextBox);
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.versionTextBox);
			this.groupBox1.Controls.Add(this.thumbnailsLabel);
			this.groupBox1.Controls.Add(this.companyTextBox);
			this.groupBox1.Controls.Add(this.companyLabel);
			this.groupBox1.Controls.Add(this.authorLabel);
			this.groupBox1.Controls.Add(this.versionLabel);
			this.groupBox1.Location = new Point(5, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = RightToLeft.Yes;
			this.groupBox1.Size = new Size(490, 122);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Header";
			//
			// HeaderFacade
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.groupBox1);
			this.MinimumSize = new Size(300, 0);
			this.Name = "HeaderFacade";
			this.Size = new Size(500, 130);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
