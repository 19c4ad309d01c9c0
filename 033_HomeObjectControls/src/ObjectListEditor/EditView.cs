//========================================================
// Namespace
//========================================================
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Home.Dcc.Object;


namespace Home.Object.Controls.ObjectListEditor
{
    /// <summary>
    /// A row control for one object in the object list editor. Init stores the edit manager, uuid
    /// and scene info, then binds the child controls to this control's getter properties, which
    /// read edit state from EditManager and object data from ObjectManager. Button handlers change
    /// that state through EditManager and then call UpdateUi to push the new values back into the
    /// controls.
    /// </summary>
    public class EditView : System.Windows.Forms.UserControl
    {

        private System.Windows.Forms.TextBox uuidTextBox;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button undoButton;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label linkLabel;

        private Facade.Chip thumbnailChip;

        private Editors.RoundedPanel roundedPanel1;

        private System.Windows.Forms.Button exploreButton;

        /// <summary>
        /// Stays null until Init runs, so every getter that uses it (status, extra info,
        /// ObjectIsNotNew) throws if it is read before Init.
        /// </summary>
        private EditManager m_editManager = null ;
        /// <summary>
        /// Every lookup through ObjectManager and EditManager is keyed by this value, and the Do*
        /// actions return early when it is null.
        /// </summary>
        private Uuid m_uuid ;
        /// <summary>
        /// Only passed on to the facade chooser dialog in DoEdit.
        /// </summary>
        private SceneInfo m_sceneInfo ;
        private System.Windows.Forms.Panel extraInfoPanel;
        private System.Windows.Forms.Label extraInfoLabel;
        private System.Windows.Forms.Label extraInfoIconLabel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        public string UuidDisplayName
        {
            get
            {
                // Shows a fixed error text instead of throwing when Init was given a null uuid.
                return (m_uuid != null) ? m_uuid.ToString() : "Error: No UUID found!";
            }
        }

        public string LocalisedDisplayName
        {
            get
            {
                return SafeObjectAccess.SafeGetLocalisedNameString(ObjectManager.Instance.GetObject(m_uuid), "No name found");
            }

            set 
            {
                // An empty entry is ignored, so clearing the text box neither changes the name nor
                // marks the object as edited.
                if (value.Length == 0)
                {
                    return;
                }

                SafeObjectAccess.SafeSetLocalisedNameString(ObjectManager.Instance.GetObject(m_uuid), value);
                // Any non-empty write marks the object Edit and refreshes the row, because the new
                // name is never compared with the current one.
                m_editManager.SetExportType(m_uuid, EditType.Edit);
                UpdateUi();
            }
        }

        public bool ObjectIsNotNew
        {
            get
            {
                // True for every state except New, including None. It drives
                // exploreButton.Visible, so an object marked for adding shows no explore button.
                return !(m_editManager.GetExportType(m_uuid) == EditType.New);
            }
        }

        public bool NameTextBoxEnabled
        {
            get
            {
                // Editing is allowed only when the object exists, its header holds a string name
                // key, that key resolves to a localised item, and the object is not reported as
                // localised. Any missing link returns false.
                IObjectDef obj = ObjectManager.Instance.GetObject(m_uuid);

                if (obj == null)
                {
                    return false;
                }

                string stringKey = obj.GetComponent("header").GetData("name") as string;

                if (stringKey == null)
                {
                    return false;
                }

                ObjectLocalisedItem localisedString = obj.GetLocalisedItem(stringKey);

                if (localisedString == null)
                {
                    return false;
                }

                return !SafeObjectAccess.IsObjectLocalised(obj);
            }
        }


        public string StatusDisplayName
        {
            get
            {
                // Revert and any other value fall through to the empty default text.
                switch(m_editManager.GetExportType(m_uuid))
                {
                   case(EditType.New): 
                    {
                        return "Marked for Add" ;
                    }
                    case(EditType.Edit):
                    {
                        return "Marked for Edit"; 
                    }
                    case(EditType.Delete):
                    {
                        return "Marked for Delete";
                    }
                    default:
                    {
                        return "";
                    }
                }
            }
        }

        public bool StatusDisplayVisible
        {
            get
            {
                // Visible for any state other than None, so a Revert state still shows the label,
                // though with empty text.
                return !(m_editManager.GetExportType(m_uuid) == EditType.None);
            }
        }

        public Color StatusDisplayBackColor
        {
            get 
            {
                // Colour code: New is white, Edit is yellow, Delete is red, and anything else uses
                // the default system control colour.
                switch( m_editManager.GetExportType( m_uuid ) )
                {
                    case( EditType.New ):
                        {
                            return Color.White ;
                        }
                    case( EditType.Edit ):
                        {
                            return Color.Yellow ;
                        }
                    case( EditType.Delete ):
                        {
                            return Color.Red ;
                        }
                     default:
                        {
                            return SystemColors.Control ;
                        }
                }
            }
        }

        public string ExtraInfoDisplayString
        {
            get
            {
                return m_editManager.GetExtraInfo(m_uuid);
            }
        }

        public bool ExtraInfoVisible
        {
            get
            {
                // Bound to both the panel and the icon label, so the message and its icon are
                // shown or hidden together.
                return !(m_editManager.GetExtraType(m_uuid) == ExtraInfoType.None);
            }
        }

        public Image ExtraInfoIconImage
        {
            get
            {
                return m_editManager.GetExtraInfoImage(m_uuid);
            }
        }

        public Image ThumbnailDisplayImage
        {
            get
            {
                return SafeObjectAccess.GetSmallThumbnail(ObjectManager.Instance.GetObject(m_uuid));
            }
        }

		/// <summary>
		/// Returns the parent's last child control, or null when there is no parent or the parent
		/// has no children.
		/// </summary>
		private Control GetLastChildOfParent()
		{
			Control parent = null;
			if ( this.Parent != null && this.Parent.Controls.Count > 0 )
			{
				parent = this.Parent.Controls[ this.Parent.Controls.Count - 1 ];
			}

			return parent;
		}

        public Image LinkDisplayImage
        {
            get
            {
				if( this.Parent == null )
				{ 
					//when initialising we dont have a parent
					//and so just return the odd link image
					return Properties.Resources.LinkLast;
				}

				// Child index 0 gets LinkLast and every other index gets LinkMiddle. For example,
				// with children at indices 0, 1 and 2, only index 0 shows LinkLast.
				int controlIndex = this.Parent.Controls.GetChildIndex( this );
				
				if( controlIndex == 0 )
				{
					return Properties.Resources.LinkLast;
				}

				return Properties.Resources.LinkMiddle;
			}
		}

        public EditView()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Must be called once, after construction and before the control is used, because the
        /// getters bound below need the edit manager.
        /// </summary>
        public void Init( EditManager editManager, Uuid uuid, SceneInfo sceneInfo, ToolTip b)
        {
            m_editManager = editManager ;
            m_uuid = uuid ;
            m_sceneInfo = sceneInfo;
            // Copies the settings of this view's toolTip1 onto the caller's tooltip b. The
            // template parameter is the one that gets written to.
            SetToolTip(b, toolTip1);

            // A hacky way to make sure the tooltip for this text box updates when its text changes
            extraInfoLabel.TextChanged +=
                new EventHandler(extraInfoIconLabel_TextChanged);

            // Hacky way to make sure that tooltips can appear after this control is clicked
            exploreButton.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);
            editButton.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);
            undoButton.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);
            deleteButton.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);

            statusLabel.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);
            nameTextBox.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);
            thumbnailChip.MouseEnter +=
                new EventHandler(hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked);

            // The bound getters call into m_editManager, which is assigned only in Init, so the
            // bindings are added here, after it (Mono reads a binding's value when it is added).
            uuidTextBox.DataBindings.Add( new Binding( "Text", this, "UuidDisplayName"));
            nameTextBox.DataBindings.Add( new Binding( "Text", this, "LocalisedDisplayName"));
            nameTextBox.DataBindings.Add( new Binding( "Enabled", this, "NameTextBoxEnabled"));

            statusLabel.DataBindings.Add( new Binding( "Text", this, "StatusDisplayName"));
            statusLabel.DataBindings.Add( new Binding( "Visible", this, "StatusDisplayVisible"));
            statusLabel.DataBindings.Add( new Binding( "BackColor", this, "StatusDisplayBackColor"));


            // The result depends on this control's position among its parent's children, so
            // UpdateUi and UpdateOrderRelatedUi also set it directly.
            linkLabel.DataBindings.Add( new Binding( "Image", this, "LinkDisplayImage"));

            thumbnailChip.DataBindings.Add( new Binding( "ThumbnailImage", this, "ThumbnailDisplayImage"));

            extraInfoLabel.DataBindings.Add( new Binding( "Text", this, "ExtraInfoDisplayString"));
            extraInfoPanel.DataBindings.Add( new Binding( "Visible", this, "ExtraInfoVisible"));
            extraInfoIconLabel.DataBindings.Add( new Binding( "Visible", this, "ExtraInfoVisible"));
            extraInfoIconLabel.DataBindings.Add( new Binding( "Image", this, "ExtraInfoIconImage")) ;

            exploreButton.DataBindings.Add(new Binding( "Visible", this, "ObjectIsNotNew")) ;
        }

      

        private void extraInfoIconLabel_TextChanged(object sender, EventArgs e)
        {
            // Keeps the hover text equal to the label's full text, which AutoEllipsis may cut
            // short on screen.
            toolTip1.SetToolTip(extraInfoLabel,
                extraInfoLabel.Text);
        }

        private void hackToMakeTooltipsStillAbleToAppearAfterTheyAreClicked(
            object sender, EventArgs e)
        {
            toolTip1.Active = false ;
            toolTip1.Active = true;
        }

        private void SetToolTip(ToolTip template, ToolTip target)
        {
            // Every value is read from target and written to template.
            template.Active = target.Active;
            template.AutomaticDelay = target.AutomaticDelay;
            template.AutoPopDelay = target.AutoPopDelay;
            template.InitialDelay = target.InitialDelay;
            template.IsBalloon = target.IsBalloon;
            template.ReshowDelay = target.ReshowDelay;
            template.ShowAlways = target.ShowAlways;
            template.ToolTipIcon = target.ToolTipIcon;
            template.UseAnimation = target.UseAnimation;
            template.UseFading = target.UseFading;
        }

        /// <summary>
        /// No property-change notifications are raised here, so after each action the control
        /// values are written directly from the same getters the bindings use.
        /// </summary>
        public void UpdateUi()
        {
            statusLabel.Text = StatusDisplayName;
            statusLabel.BackColor = StatusDisplayBackColor;
            statusLabel.Visible = StatusDisplayVisible;

            thumbnailChip.ThumbnailImage = ThumbnailDisplayImage;
            nameTextBox.Text = LocalisedDisplayName;

            linkLabel.Image = LinkDisplayImage;

            System.Collections.Generic.List<Uuid>
                uuids = m_editManager.GetUuids();
            // When the edit manager no longer lists this uuid, the row removes itself from its
            // parent. Parent is only read once the uuid is missing, so the view must be hosted
            // whenever that can happen.
            if ( (!uuids.Contains(m_uuid)) &&
                (this.Parent.Controls.Contains(this)) )
            {
                this.Parent.Controls.Remove(this);
            }
        }

        /// <summary>
        /// A lighter refresh for when only the row order in the parent has changed; it recomputes
        /// just the link image.
        /// </summary>
        public void UpdateOrderRelatedUi()
        {
            linkLabel.Image = LinkDisplayImage;
        }

        private void editButton_Click(object sender, System.EventArgs e)
        {
            DoEdit();
            UpdateUi();
        }

        private void undoButton_Click(object sender, System.EventArgs e)
        {
            // Button2 (Cancel) is the default, so pressing Enter in the dialog keeps the changes.
            if( DialogResult.Cancel ==
                MessageBox.Show(
                string.Format(
                "This will remove all changes made to '{0}'.\n\nAre you sure?",
                LocalisedDisplayName ),
                "Confirm Undo",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2) )
            {
                return ;
            }
            DoUndo();
            UpdateUi();
        }

        private void deleteButton_Click(object sender, System.EventArgs e)
        {
            // As with undo, Cancel is the default button and leaves the state unchanged.
            if( DialogResult.Cancel ==
                MessageBox.Show(
                string.Format(
                "This will remove all changes made to '{0}'.\n\nAre you sure?", LocalisedDisplayName ),
                "Confirm Delete",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2 ) )
            {
                return ;
            }
            DoDelete();
            UpdateUi();
        }

        private void exploreButton_Click(object sender, System.EventArgs e)
        {
            DoExplore();
        }

        private void DoEdit()
        {
            if( m_uuid == null )
            {
                return ;
            }

	        // ShowDialog blocks until the chooser closes. Only then is the object's Dirty flag
	        // checked, so closing it without changes leaves the export state as it was.
	        FacadeTable.FacadeChooserDialog dialog = new FacadeTable.FacadeChooserDialog() ;
			dialog.Attach( m_uuid, m_sceneInfo ) ;
            dialog.ShowDialog();

            if (ObjectManager.Instance.GetObject(m_uuid).Dirty)
            {
               m_editManager.SetExportType(m_uuid, EditType.Edit);
            }
        }

        private void DoUndo()
        {
            if( m_uuid == null )
            {
                return ;
            }

            // Only sets the Revert state. Afterwards UpdateUi may remove this row if the uuid
            // drops out of the edit manager's list.
            m_editManager.SetExportType(m_uuid, EditType.Revert);
        }

        private void DoDelete()
        {
            if( m_uuid == null )
            {
                return ;
            }

            m_editManager.SetExportType(m_uuid, EditType.Delete);
        }

        private void DoExplore()
        {
            if ( m_uuid == null )
            {
                return ;
            }
            
            // The object's Uri path is percent-decoded and its forward slashes turned into
            // backslashes before being passed to explorer.exe. For example, My%20Objects/a becomes
            // My Objects\a.
            string path = System.Uri.UnescapeDataString(ObjectManager.Instance.GetObject(m_uuid).Uri.AbsolutePath);
            
            System.Diagnostics.Process.Start( "explorer.exe", path.Replace( "/", "\\" ) ) ;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // toolTip1 was created with this container, so disposing the container also disposes
            // the tooltip.
            if( disposing )
            {
                if( components != null )
                  components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditView));
            this.roundedPanel1 = new Home.Editors.RoundedPanel();
            this.extraInfoPanel = new System.Windows.Forms.Panel();
            this.extraInfoLabel = new System.Windows.Forms.Label();
            this.extraInfoIconLabel = new System.Windows.Forms.Label();
            this.uuidTextBox = new System.Windows.Forms.TextBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.exploreButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.undoButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.thumbnailChip = new Home.Object.Controls.Facade.Chip();
            this.roundedPanel1.SuspendLayout();
            this.extraInfoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // roundedPanel1
            // 
            this.roundedPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.roundedPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.roundedPanel1.Controls.Add(this.extraInfoPanel);
            this.roundedPanel1.Controls.Add(this.uuidTextBox);
            this.roundedPanel1.Controls.Add(this.thumbnailChip);
            this.roundedPanel1.Controls.Add(this.nameTextBox);
            this.roundedPanel1.Controls.Add(this.exploreButton);
            this.roundedPanel1.Controls.Add(this.editButton);
            this.roundedPanel1.Controls.Add(this.undoButton);
            this.roundedPanel1.Controls.Add(this.deleteButton);
            this.roundedPanel1.Location = new System.Drawing.Point(150, 14);
            this.roundedPanel1.Name = "roundedPanel1";
            this.roundedPanel1.RoundRadius = 20;
            this.roundedPanel1.Size = new System.Drawing.Size(650, 100);
            this.roundedPanel1.TabIndex = 16;
            // 
            // extraInfoPanel
            // 
            this.extraInfoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.extraInfoPanel.Controls.Add(this.extraInfoLabel);
            this.extraInfoPanel.Controls.Add(this.extraInfoIconLabel);
            this.extraInfoPanel.Location = new System.Drawing.Point(117, 61);
            this.extraInfoPanel.Name = "extraInfoPanel";
            this.extraInfoPanel.Size = new System.Drawing.Size(511, 37);
            this.extraInfoPanel.TabIndex = 16;
            // 
            // extraInfoLabel
            // 
            this.extraInfoLabel.AutoEllipsis = true;
            this.extraInfoLabel.BackColor = System.Drawing.SystemColors.Info;
            this.extraInfoLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.extraInfoLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.extraInfoLabel.Location = new System.Drawing.Point(40, 0);
            this.extraInfoLabel.Name = "extraInfoLabel";
            this.extraInfoLabel.Size = new System.Drawing.Size(469, 35);
            this.extraInfoLabel.TabIndex = 9;
            this.extraInfoLabel.Text = "Extra information about this Object goes here.";
            this.extraInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // extraInfoIconLabel
            // 
            this.extraInfoIconLabel.BackColor = System.Drawing.SystemColors.Info;
            this.extraInfoIconLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.extraInfoIconLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.extraInfoIconLabel.Image = global::Home.Object.Controls.Properties.Resources.Warning32;
            this.extraInfoIconLabel.Location = new System.Drawing.Point(0, 0);
            this.extraInfoIconLabel.Name = "extraInfoIconLabel";
            this.extraInfoIconLabel.Size = new System.Drawing.Size(40, 35);
            this.extraInfoIconLabel.TabIndex = 15;
            // 
            // uuidTextBox
            // 
            this.uuidTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.uuidTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.uuidTextBox.Enabled = false;
            this.uuidTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uuidTextBox.Location = new System.Drawing.Point(122, 46);
            this.uuidTextBox.Name = "uuidTextBox";
            this.uuidTextBox.ReadOnly = true;
            this.uuidTextBox.Size = new System.Drawing.Size(356, 13);
            this.uuidTextBox.TabIndex = 0;
            this.uuidTextBox.Text = "XXXXXXXX-XXXXXXXX-XXXXXXXX-XXXXXXXX";
            this.toolTip1.SetToolTip(this.uuidTextBox, "Object ID");
            // 
            // nameTextBox
            // 
            this.nameTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.nameTextBox.Location = new System.Drawing.Point(117, 15);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(356, 26);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.Text = "Green and Pink Blazer";
            this.toolTip1.SetToolTip(this.nameTextBox, "Object localized name");
            // 
            // exploreButton
            // 
            this.exploreButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.exploreButton.ForeColor = System.Drawing.SystemColors.Control;
            this.exploreButton.Image = global::Home.Object.Controls.Properties.Resources.Explore;
            this.exploreButton.Location = new System.Drawing.Point(596, 12);
            this.exploreButton.Name = "exploreButton";
            this.exploreButton.Size = new System.Drawing.Size(32, 32);
            this.exploreButton.TabIndex = 6;
            this.exploreButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this.exploreButton, "Click to explore the object\'s folder");
            this.exploreButton.UseVisualStyleBackColor = true;
            this.exploreButton.Click += new System.EventHandler(this.exploreButton_Click);
            // 
            // editButton
            // 
            this.editButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.editButton.ForeColor = System.Drawing.SystemColors.Control;
            this.editButton.Image = global::Home.Object.Controls.Properties.Resources.Edit;
            this.editButton.Location = new System.Drawing.Point(494, 12);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(32, 32);
            this.editButton.TabIndex = 3;
            this.editButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this.editButton, "Click to edit this object");
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // undoButton
            // 
            this.undoButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.undoButton.ForeColor = System.Drawing.SystemColors.Control;
            this.undoButton.Image = global::Home.Object.Controls.Properties.Resources.Undo;
            this.undoButton.Location = new System.Drawing.Point(528, 12);
            this.undoButton.Name = "undoButton";
            this.undoButton.Size = new System.Drawing.Size(32, 32);
            this.undoButton.TabIndex = 5;
            this.undoButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this.undoButton, "Click to reset this object to its original state");
            this.undoButton.UseVisualStyleBackColor = true;
            this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.deleteButton.ForeColor = System.Drawing.SystemColors.Control;
            this.deleteButton.Image = global::Home.Object.Controls.Properties.Resources.Delete;
            this.deleteButton.Location = new System.Drawing.Point(562, 12);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(32, 32);
            this.deleteButton.TabIndex = 4;
            this.deleteButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this.deleteButton, "Click to delete this object");
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.Red;
            this.statusLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusLabel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.statusLabel.Location = new System.Drawing.Point(28, 50);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(122, 27);
            this.statusLabel.TabIndex = 10;
            this.statusLabel.Text = "Pending Delete";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.statusLabel, "This action will be made to the object when you commit all changes");
            // 
            // linkLabel
            // 
            this.linkLabel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.linkLabel.Image = global::Home.Object.Controls.Properties.Resources.LinkMiddle;
            this.linkLabel.Location = new System.Drawing.Point(75, 0);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(105, 128);
            this.linkLabel.TabIndex = 13;
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 10;
            this.toolTip1.AutoPopDelay = 10000;
            this.toolTip1.InitialDelay = 100;
            this.toolTip1.ReshowDelay = 2;
            this.toolTip1.ShowAlways = true;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // thumbnailChip
            // 
            this.thumbnailChip.AutoSize = true;
            this.thumbnailChip.Font = new System.Drawing.Font("Microsoft Sans Serif", 3.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thumbnailChip.ForeColor = System.Drawing.SystemColors.Window;
            this.thumbnailChip.Image = ((System.Drawing.Image)(resources.GetObject("thumbnailChip.Image")));
            this.thumbnailChip.Location = new System.Drawing.Point(28, 14);
            this.thumbnailChip.MaximumSize = new System.Drawing.Size(71, 73);
            this.thumbnailChip.MinimumSize = new System.Drawing.Size(71, 73);
            this.thumbnailChip.Name = "thumbnailChip";
            this.thumbnailChip.Size = new System.Drawing.Size(71, 73);
            this.thumbnailChip.TabIndex = 14;
            this.thumbnailChip.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.thumbnailChip.ThumbnailImage = global::Home.Object.Controls.Properties.Resources.thumb_not_found;
            this.thumbnailChip.ThumbnailName = "";
            this.toolTip1.SetToolTip(this.thumbnailChip, "Object small thumbnail");
            // 
            // EditView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.roundedPanel1);
            this.Controls.Add(this.linkLabel);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 20);
            this.Name = "EditView";
            this.Size = new System.Drawing.Size(842, 128);
            this.roundedPanel1.ResumeLayout(false);
            this.roundedPanel1.PerformLayout();
            this.extraInfoPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
