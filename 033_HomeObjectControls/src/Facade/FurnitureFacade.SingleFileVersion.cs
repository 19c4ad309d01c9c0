/*
 * Shows a WinForms panel that edits the furniture settings of one object found by id. The category
 * combo box writes to the object's "furniture" metadata, and the appliance combo box writes to the
 * "appliance" value of its "furniture" component. Two check boxes add or remove the "active"
 * component and its "safe_volume" collision resource. Attach must run first: it loads the object
 * into the shared fields, binds the combo boxes, syncs the check boxes and only then hooks their
 * handlers.
 */
using System;
using System.ComponentModel;
using System.IO;

using System.Drawing;
using System.Windows.Forms;

using Home.Core;
using Home.Dcc.Object;
using Home.Editors;
using Home.Object;

namespace Home.Object.Controls.Facade
{
	public class FurnitureFacade : UserControl, IObjectFacade
	{
		public FurnitureFacade()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Get/set the appliance or null if not found
		/// </summary>
		public string Appliance
		{
			get
			{
				// The component key and the fallback text are passed on unchanged; the appliance
				// combo box reaches this property by its name through BindingHelper, so renaming
				// it breaks the binding.
				return SafeObjectAccess.SafeGetComponentString(_furnitureComponent, "appliance", "*appliance not found*");
			}
			set
			{
				SafeObjectAccess.SafeSetComponentString(_furnitureComponent, "appliance", value);
			}
		}

		/// <summary>
		/// Get/set the category order or null if not found
		/// </summary>
		public string Category
		{
			get
			{
				// Category is kept in the object's metadata under "furniture", not in the
				// furniture component.
				return SafeObjectAccess.SafeGetMetaDataString(_objectDef.Metadata, "furniture", "Category not found");
			}
			set
			{
				SafeObjectAccess.SafeSetMetaDataString(_objectDef.Metadata, "furniture", value);
			}
		}

		/// <summary>
		/// Setting Checked to a different value raises CheckedChanged once the handlers are hooked,
		/// so this can cascade. Unchecking Active removes the component, the safe volume box then
		/// unchecks, and its handler removes the collision resource too.
		/// </summary>
		private void UpdateActiveCheckboxes()
		{
			activeCheckBox.Checked = (_objectDef.GetComponent("active") != null);
			useSafeVolumeCheckBox.Checked = IsSafeVolumeSet(_objectDef);
		}

		/// <summary>
		/// False for a null object, for a missing "active" component, or for safe_volume data that
		/// is null, empty or not a string.
		/// </summary>
		private static bool IsSafeVolumeSet(IObjectDef objectDef)
		{
			if (objectDef == null)
			{
				return false;
			}

			ObjectComponent active = objectDef.GetComponent("active");
			if (active == null)
			{
				return false;
			}

			// safe_volume is the name of a resource or is empty
			string safeVolume = active.GetData("safe_volume") as string;
			if (safeVolume == null || safeVolume == "")
			{
				return false;
			}

			return true;
		}

		private static void SetSafeVolume(IObjectDef objectDef, SceneInfo sceneInfo, bool value)
		{
			// An empty local name or name are not allowed for the object ref in
			// the <hobj:resref from="safe_volume" resolvedRef="collision:safe_volume">
			// tag so the safe_volume id is allways set.  Removing a resource removes
			// the <hobj:resource> tag so the reference in the <hobj:active> tag is
			// not left dangling.
			const string safeVolume = "safe_volume";
			// Checking forces the active component into existence, so it can also turn on Active.
			if (value)
			{
				string filename = sceneInfo.GetRelativeFilename("safevolume.hkx");
				SafeObjectAccess.ForceSetResource(objectDef, safeVolume, "collision", filename);

				ObjectComponent active = SafeObjectAccess.ForceGetComponent(objectDef, "active");
				active.SetValue(safeVolume, safeVolume /* the local name of the resource */, true);
			}
			else
			{
				// The pattern is anchored at both ends, so only a resource named exactly
				// safe_volume is removed.
				SafeObjectAccess.RemoveResources(objectDef, "collision", "^" + safeVolume + "$");
				ObjectComponent active = objectDef.GetComponent("active");
				if (active != null)
				{
					// The entry is blanked, not removed; IsSafeVolumeSet reads an empty value as
					// not set.
					active.SetValue(safeVolume, string.Empty, true);
				}
			}
		}

		private static void SetActive(IObjectDef objectDef, bool value)
		{
			if (value)
			{
				// Forces the active component since this SetActive can be called whether or not
				// there is an existing active component and we want to ensure that it is there
				SafeObjectAccess.ForceGetComponent(objectDef, "active");
			}
			else
			{
				ObjectComponent active = objectDef.GetComponent("active");
				if (active != null)
				{
					objectDef.RemoveComponent(active);
				}
			}
		}

		private void activeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetActive(_objectDef, activeCheckBox.Checked);
			UpdateActiveCheckboxes();
		}

		private void useSafeVolumeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetSafeVolume(_objectDef, _sceneInfo, useSafeVolumeCheckBox.Checked);
			UpdateActiveCheckboxes();
		}

		/// <summary>
		/// False when the id is unknown or the object has no "furniture" component.
		/// </summary>
		private bool InitializeMembers(Uuid uuid)
		{
			_objectDef = ObjectManager.Instance.GetObject(uuid);
			if (_objectDef == null)
			{
				return false;
			}

			if (!_objectDef.Components.ContainsKey("furniture"))
			{
				return false;
			}

			_furnitureComponent = _objectDef.Components["furniture"];
			return true;
		}

		/// <summary>
		/// Initialisation of the bindings for the other components on the form
		/// </summary>
		internal void InitializeBindings()
		{
			string filename = PathUtils.GetToolsRoot() + "/Config/Localisation.xml";
			Localisation.Localiser.Init(filename, "English");
			var categoryPairs = Localisation.Localiser.GetLocalisationPairs("ObjectOptions", "Category", HomeIds.GetFurnitureCategoryIds());
			BindingHelper.BindComboBox(categoryComboBox, this, "Category", categoryPairs);

			var appliancePairs = Localisation.Localiser.GetLocalisationPairs("ObjectOptions", "Appliance", HomeIds.GetFurnitureApplianceIds());
			// Remove the "Lamp" appliance if the scene is Max
			// (We need to keep it for Maya scenes)
			if (_sceneInfo != null && string.Equals(_sceneInfo.SceneExt, "max", StringComparison.InvariantCultureIgnoreCase))
			{
				// Removes only the first "lamp" key, in any case. The break also ends the
				// enumeration right after the list changes, which would otherwise throw.
				foreach (var pair in appliancePairs)
				{
					if (string.Equals(pair.Key, "lamp", StringComparison.InvariantCultureIgnoreCase))
					{
						appliancePairs.Remove(pair);
						break;
					}
				}
			}
			BindingHelper.BindComboBox(applianceComboBox, this, "Appliance", appliancePairs);
		}
		#region IObjectFacade Members

		/// <summary>
		/// A failed lookup hides and disables the panel instead of throwing.
		/// </summary>
		void IObjectFacade.Attach(Uuid uuid, SceneInfo sceneInfo)
		{
			_sceneInfo = sceneInfo;

			if (!InitializeMembers(uuid))
			{
				Enabled = false;
				Visible = false;
				return;
			}

			InitializeBindings();

			// The boxes are synced before the handlers are hooked, so the initial values write
			// nothing back to the object.
			UpdateActiveCheckboxes();
			activeCheckBox.CheckedChanged += new EventHandler(activeCheckBox_CheckedChanged);
			useSafeVolumeCheckBox.CheckedChanged += new EventHandler(useSafeVolumeCheckBox_CheckedChanged);

			// With no safe volume set, the box is usable only if the built file exists under the
			// project root's Build folder. A box that is already checked stays enabled, so the
			// volume can still be cleared.
			if (!useSafeVolumeCheckBox.Checked)
			{
				string filename = sceneInfo.GetRelativeFilename("safevolume.hkx");
				filename = Path.Combine(PathUtils.GetProjectRoot() + "Build/", filename);
				FileInfo fileInfo = new FileInfo(filename);
				useSafeVolumeCheckBox.Enabled = fileInfo.Exists;
			}
		}

		#endregion

		#region Bindings

		/// <summary>
		/// Filled by Attach; the properties and handlers assume it succeeded.
		/// </summary>
		ObjectComponent _furnitureComponent;
		IObjectDef _objectDef;
		SceneInfo _sceneInfo;

		#endregion // Bindings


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

		#endregion

		#region Component Designer generated code

		private IContainer components;
		private GroupBox groupBox1;
		private Label categoryLabel;
		private ComboBox applianceComboBox;
		private Label applianceLabel;
		private ComboBox categoryComboBox;
		private CheckBox activeCheckBox;
		private CheckBox useSafeVolumeCheckBox;
		private GroupBox groupBox2;

		private void InitializeComponent()
		{
			this.groupBox1 = new GroupBox();
			this.groupBox2 = new GroupBox();
			this.activeCheckBox = new CheckBox();
			this.useSafeVolumeCheckBox = new CheckBox();
			this.categoryLabel = new Label();
			this.applianceComboBox = new ComboBox();
			this.applianceLabel = new Label();
			this.categoryComboBox = new ComboBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			//
			// groupBox1
			//
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Controls.Add(this.categoryLabel);
			this.groupBox1.Controls.Add(this.applianceComboBox);
			this.groupBox1.Controls.Add(this.applianceLabel);
			this.groupBox1.Controls.Add(this.categoryComboBox);
			this.groupBox1.Location = new Point(5, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = RightToLeft.Yes;
			this.groupBox1.Size = new Size(413, 158);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Furniture";
			//
			// groupBox2
			//
			this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupBox2.Controls.Add(this.activeCheckBox);
			this.groupBox2.Controls.Add(this.useSafeVolumeCheckBox);
			this.groupBox2.Location = new Point(120, 74);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.RightToLeft = RightToLeft.No;
			this.groupBox2.Size = new Size(287, 73);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Active";
			//
			// activeCheckBox
			//
			this.activeCheckBox.AutoSize = true;
			this.activeCheckBox.Location = new Point(16, 19);
			this.activeCheckBox.Name = "activeCheckBox";
			this.activeCheckBox.RightToLeft = RightToLeft.No;
			this.activeCheckBox.Size = new Size(56, 17);
			this.activeCheckBox.TabIndex = 11;
			this.activeCheckBox.Text = "Active";
			this.activeCheckBox.UseVisualStyleBackColor = true;
			//
			// useSafeVolumeCheckBox
			//
			this.useSafeVolumeCheckBox.AutoSize = true;
			this.useSafeVolumeCheckBox.Location = new Point(36, 42);
			this.useSafeVolumeCheckBox.Name = "useSafeVolumeCheckBox";
			this.useSafeVolumeCheckBox.RightToLeft = RightToLeft.No;
			this.useSafeVolumeCheckBox.Size = new Size(108, 17);
			this.useSafeVolumeCheckBox.TabIndex = 12;
			this.useSafeVolumeCheckBox.Text = "Use Safe Volume";
			this.useSafeVolumeCheckBox.UseVisualStyleBackColor = true;
			//
			// categoryLabel
			//
			this.categoryLabel.Location = new Point(5, 25);
			this.categoryLabel.Name = "categoryLabel";
			this.categoryLabel.Size = new Size(100, 13);
			this.categoryLabel.TabIndex = 7;
			this.categoryLabel.Text = "Category";
			//
			// applianceComboBox
			//
			this.applianceComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.applianceComboBox.DropDownHeight = 400;
			this.applianceComboBox.FormattingEnabled = true;
			this.applianceComboBox.IntegralHeight = false;
			this.applianceComboBox.Location = new Point(120, 47);
			this.applianceComboBox.Name = "applianceComboBox";
			this.applianceComboBox.RightToLeft = RightToLeft.No;
			this.applianceComboBox.Size = new Size(287, 21);
			this.applianceComboBox.TabIndex = 10;
			//
			// applianceLabel
			//
			this.applianceLabel.Location = new Point(5, 50);
			this.applianceLabel.Name = "applianceLabel";
			this.applianceLabel.Size = new Size(100, 13);
			this.applianceLabel.TabIndex = 8;
			this.applianceLabel.Text = "Appliance";
			//
			// categoryComboBox
			//
			this.categoryComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.categoryComboBox.DropDownHeight = 400;
			this.categoryComboBox.FormattingEnabled = true;
			this.categoryComboBox.IntegralHeight = false;
			this.categoryComboBox.Location = new Point(120, 18);
			this.categoryComboBox.Name = "categoryComboBox";
			this.categoryComboBox.RightToLeft = RightToLeft.No;
			this.categoryComboBox.Size = new Size(287, 21);
			this.categoryComboBox.TabIndex = 9;
			//
			// FurnitureFacade
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.groupBox1);
			this.Name = "FurnitureFacade";
			this.Size = new Size(422, 166);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
