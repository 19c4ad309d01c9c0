/*
 * Edits the list of components tied to one character model and keeps the process reached through
 * DccComms in step. The constructor works out gender and subtype from the model path, loads the
 * new-component template and the avatar's component manifest, builds one ComponentControl per
 * component, and makes the host's window its owner. Focus drives the link to the host: entering a
 * component control subscribes to its ComponentChange event and sends its textures, and leaving
 * unsubscribes, so only the focused component pushes material changes. Add and delete edit the
 * manifest's XML in place; Apply saves it, and closing with unsaved changes asks first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using CharacterComponent;
using DccComms;
using Component = CharacterComponent.Component;

namespace ModelComponentEditor
{
    public partial class ComponentsForm : Form
    {
        //
        // Constants
        //
        private const int GWL_HWNDPARENT = -8;
        
        //
        // Fields
        //
        private XmlDocument newComponentDoc = new XmlDocument();
        /// <summary>
        /// Components the manifest holds for modelPath; fetched again after a component is added.
        /// </summary>
        private Component[] componentList;
        private ComponentManifest componentManifest = new ComponentManifest();
        /// <summary>
        /// Normalized model path, used both to detect the character type and to look components up
        /// in the manifest.
        /// </summary>
        private string modelPath;
        /// <summary>
        /// gender and subType fill the {0} and {1} slots of the texture path templates and the
        /// generated map names.
        /// </summary>
        private string gender;
        private string subType;
        
        /// <summary>
        /// Set by any component change, add or delete; cleared only by Apply. OnClosing reads it to
        /// decide whether to prompt.
        /// </summary>
        private bool changeMade = false;
        private DccComms.DccComms _comms;
        
        
        //
        // Native methods
        //
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        
        //
        // Methods
        //
        public ComponentsForm(string build, string model, string modelMaterialsFile, string ipcName)
        {
            InitializeComponent();
            this.CreateControl();
            
            // The build root is stored on BuildPath before any path below is normalized or made
            // absolute.
            BuildPath.Path = build;
            
            this.modelPath = BuildPath.NormalizePath(model);
            
            string avatarType;
            // StartsWith here is case-sensitive and uses the platform separator from Path.Combine.
            // For example, a model under characters_v2\male\male01\ gives "Male", "Male01" and
            // "HumanMale", while "Characters_V2\..." matches neither branch.
            if (modelPath.StartsWith(Path.Combine("characters_v2", "female", "female01")))
            {
                this.gender = "Female";
                this.subType = "Female01";
                avatarType = "HumanFemale";
            }
            else if (modelPath.StartsWith(Path.Combine("characters_v2", "male", "male01")))
            {
                this.gender = "Male";
                this.subType = "Male01";
                avatarType = "HumanMale";
            }
            else
            {
                // Any model outside the two known folders stops construction, so the form is never
                // built.
                throw new ApplicationException(
                    string.Format("Unknown character type: {0}", modelPath));
            }
            
            // This template supplies the MATERIAL list and the path and model name that
            // addButton_Click copies into new components.
            newComponentDoc.Load(modelMaterialsFile);

            // Path.Combine keeps the {0} placeholders, and Format fills both. With "HumanFemale"
            // the relative path is data\avatars\HumanFemale\HumanFemale_Components.xml, made
            // absolute against the build root.
            string manifestFile =
                BuildPath.AbsolutePath(
                    string.Format(Path.Combine("data", "avatars", "{0}", "{0}_Components.xml"), avatarType));
            
            this.componentManifest.Load(manifestFile);
            
            // The connection must exist before CreateComponentControls, which selects a control;
            // Component_Enter then sends textures through _comms.
            this._comms = DccComms.DccComms.Get(ipcName);
            this.componentList = this.componentManifest.GetComponentsByModel(this.modelPath);
            this.CreateComponentControls();
            
            // A zero handle means the host has no window to offer. Otherwise GWL_HWNDPARENT makes
            // that window the form's owner, so the form stays above it.
            IntPtr parentWindow = (IntPtr)this._comms.Call("HomeGetWindowHandle");
            if (parentWindow.ToInt32() != 0)
            {
                SetWindowLong(this.Handle, GWL_HWNDPARENT, parentWindow.ToInt32());
            }
        }
        
        /// <summary>
        /// base.OnClosing runs first so another handler's cancel is respected. The prompt appears
        /// only when the close is still going ahead and there are unsaved changes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel && this.changeMade)
            {
                DialogResult dialogResult =
                    MessageBox.Show(this,
                                    "Changes have been made - closing will lose these changes.\nAre you sure?",
                                    "Discard Changes?",
                                    MessageBoxButtons.YesNo);
                
                if (dialogResult == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
        
        protected override void OnClosed(EventArgs e)
        {
            // Clears the owner link set in the constructor before the window goes away.
            SetWindowLong(this.Handle, GWL_HWNDPARENT, 0);
            base.OnClosed(e);
        }
        
        //
        // Private methods
        //
        private void CreateComponentControls()
        {
            // Rebuilds every component control from componentList, replacing any that already
            // exist.
            this.SuspendLayout();
            this.componentContainer.SuspendLayout();

            // Detaches the form's handlers from the old controls before they are cleared, so
            // discarded controls no longer call back into the form.
            foreach (Control c in this.componentContainer.Controls)
            {
                c.Enter -= new EventHandler(this.Component_Enter);
                c.Leave -= new EventHandler(this.Component_Leave);
            }
            
            this.componentContainer.Controls.Clear();

            List<Control> cmpControlList = new List<Control>();
        
            Control lastControl = null;
            // The loop runs in reverse for the same docking reason as in ComponentControl:
            // componentList[0] ends up last in the collection, at the top. lastControl ends as
            // that first component's control.
            for (int i = componentList.Length-1; i >= 0; i--)
            {
                Component component = componentList[i];
                
                ComponentControl cmpControl = new ComponentControl(component);
                cmpControl.Enter += new EventHandler(this.Component_Enter);
                cmpControl.Leave += new EventHandler(this.Component_Leave);
                cmpControl.Dock = DockStyle.Top;
                cmpControl.TabIndex = i;
                
                lastControl = cmpControl;
                cmpControlList.Add(cmpControl);
            }
            
            // AddRange adds all controls in one call, in the reversed order built above.
            this.componentContainer.Controls.AddRange(cmpControlList.ToArray());

            // With an empty componentList nothing is selected and the width is left unchanged.
            if (lastControl != null)
            {
                lastControl.Select();
                // Widens the form to one control plus a vertical scroll bar, so the bar does not
                // cover the control.
                this.ClientSize = new Size(lastControl.Width + SystemInformation.VerticalScrollBarWidth, this.ClientSize.Height);
            }
            
            this.componentContainer.ResumeLayout();
            this.ResumeLayout();
        }
        
        private void Component_ComponentChange(object sender, EventArgs e)
        {
            // The sender is the Component itself, since this handler is attached to its
            // ComponentChange event.
            Component cmp = (Component)sender;
            this.changeMade = true;
            
            this.UpdateMayaTextures(cmp);
        }

        /// <summary>
        /// Sends every material of a component to the host as type, shading group and three texture
        /// paths. Skin materials take fixed shared-texture paths chosen by the material name; other
        /// materials send their own map paths with backslashes turned into forward slashes.
        /// </summary>
        private void UpdateMayaTextures(Component c)
        {
            foreach (Material mtl in c.Materials)
            {
                string colourMapPath;
                string normalMapPath;
                string specularMapPath;
                
                if (mtl.Type == "skin")
                {
                    switch (mtl.Name)
                    {
                        // default shares the Caucasian branch, so an unknown or null name gets the
                        // white colour map.
                        default:
                        case "Caucasian":
                            colourMapPath = @"Characters_V2/{0}/{1}/Shared textures/{1}_Skin_body_white_C.dds";
                            break;
                            
                        case "Asian":
                            colourMapPath = @"Characters_V2/{0}/{1}/Shared textures/{1}_Skin_body_asian_C.dds";
                            break;
                            
                        case "Black":
                            colourMapPath = @"Characters_V2/{0}/{1}/Shared textures/{1}_Skin_body_black_C.dds";
                            break;
                            
                        case "Oriental":
                            colourMapPath = @"Characters_V2/{0}/{1}/Shared textures/{1}_Skin_body_oriental_C.dds";
                            break;
                    }
                    
                    normalMapPath = @"Characters_V2/{0}/{1}/Shared textures/{1}_Skin_Body_N.dds";
                    specularMapPath = @"Characters_V2/{0}/{1}/Shared textures/{1}_Skin_Body_S.dds";

                    // For example, with "Male", "Male01" and the name "Asian", the colour map is
                    // Characters_V2/Male/Male01/Shared textures/Male01_Skin_body_asian_C.dds.
                    colourMapPath = string.Format(colourMapPath, this.gender, this.subType);
                    normalMapPath = string.Format(normalMapPath, this.gender, this.subType);
                    specularMapPath = string.Format(specularMapPath, this.gender, this.subType);
                }
                else
                {
                    colourMapPath = mtl.ColourMap.Replace('\\', '/');
                    normalMapPath = mtl.NormalMap.Replace('\\', '/');
                    specularMapPath = mtl.SpecularMap.Replace('\\', '/');
                }

                this._comms.Call(
                    "HomeMaterialChange",
                    mtl.Type,
                    mtl.ShadingGroup,
                    colourMapPath,
                    normalMapPath,
                    specularMapPath
                    );
            }
        }
        
        private void Component_Leave(object sender, EventArgs e)
        {
            ComponentControl cc = (ComponentControl)sender;
            
            // Pairs with Component_Enter so a component sends changes only while its control has
            // focus.
            cc.Component.ComponentChange -= new EventHandler(this.Component_ComponentChange);
        }
        
        private void Component_Enter(object sender, EventArgs e)
        {
            ComponentControl cc = (ComponentControl)sender;
            
            cc.Component.ComponentChange += new EventHandler(this.Component_ComponentChange);

            // Sends the textures as soon as the control gains focus, so the host shows the
            // selected component.
            this.UpdateMayaTextures(cc.Component);
        }
        
        private ComponentControl SelectedComponentControl
        {
            get
            {
                // Null when no child of the container is active.
                return (ComponentControl)this.componentContainer.ActiveControl;
            }
        }
        
        private void applyButton_Click(object sender, EventArgs e)
        {
            this.componentManifest.Save();
            // The flag is cleared before Close so OnClosing does not ask about changes that were
            // just saved.
            this.changeMade = false;
            this.Close();
        }
        
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        
        private void addButton_Click(object sender, EventArgs e)
        {
            // The flag is set before the check, so it stays set even when the exception below is
            // thrown.
            this.changeMade = true;
            
            if (this.SelectedComponentControl == null)
            {
                throw new ApplicationException("Create the custom type and component group");
            }
            
            // The XPath "." yields the component's own node, so the new element goes into the same
            // document, right after it.
            XmlNode selectedComponent = this.SelectedComponentControl.Component.SelectSingleNode(".");
            
            XmlNode cmpNode = selectedComponent.OwnerDocument.CreateElement("COMPONENT");
            XmlDocument cmpDoc = cmpNode.OwnerDocument;
            
            // Whitespace nodes are inserted throughout to keep the file's tab indentation. Here
            // the new COMPONENT starts on its own line after the selected one.
            XmlNode whiteSpace = selectedComponent.OwnerDocument.CreateWhitespace("\n\n\t\t");
            selectedComponent.ParentNode.InsertAfter(whiteSpace, selectedComponent);
            selectedComponent.ParentNode.InsertAfter(cmpNode, whiteSpace);
            
            XmlNode modelNode = selectedComponent.OwnerDocument.CreateElement("MODEL");
            
            cmpNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t"));
            cmpNode.AppendChild(modelNode);
            cmpNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t"));
            
            // One MATERIAL with colour, normal and specular MAP entries is built for each MATERIAL
            // in the template. The MAP elements stay empty for non-skin materials.
            foreach (XmlNode sourceMtlNode in this.newComponentDoc.SelectNodes("/COMPONENT/MODEL/MATERIAL"))
            {
                XmlNode mtlNode = cmpDoc.CreateElement("MATERIAL");
                
                modelNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t"));
                modelNode.AppendChild(mtlNode);

                XmlNode mapsNode = cmpDoc.CreateElement("MAPS");
                mtlNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t\t"));
                mtlNode.AppendChild(mapsNode);
                mtlNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t"));

                XmlNode colourMapNode = cmpDoc.CreateElement("MAP");
                XmlAttribute colourMapTypeAttr = cmpDoc.CreateAttribute("type");
                colourMapTypeAttr.Value = "colourMap";
                colourMapNode.Attributes.Append(colourMapTypeAttr);
                
                XmlNode normalMapNode = cmpDoc.CreateElement("MAP");
                XmlAttribute normalMapTypeAttr = cmpDoc.CreateAttribute("type");
                normalMapTypeAttr.Value = "normalMap";
                normalMapNode.Attributes.Append(normalMapTypeAttr);
                
                XmlNode specularMapNode = cmpDoc.CreateElement("MAP");
                XmlAttribute specularMapTypeAttr = cmpDoc.CreateAttribute("type");
                specularMapTypeAttr.Value = "specularMap";
                specularMapNode.Attributes.Append(specularMapTypeAttr);
                
                mapsNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t\t\t"));
                mapsNode.AppendChild(colourMapNode);
                mapsNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t\t\t"));
                mapsNode.AppendChild(normalMapNode);
                mapsNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t\t\t"));
                mapsNode.AppendChild(specularMapNode);
                mapsNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t\t"));
                                
                Material addedMtl = new Material(mtlNode);
                // Type is copied from the template's type attribute; an element without one makes
                // .Value throw on a null node.
                addedMtl.Type = sourceMtlNode.SelectSingleNode("./@type").Value;
                
                // For example, with "Female" and "Female01", a skin material gets the generated
                // FemaleSkinBodyColour and FemaleSkinBodySpecular, the normal map
                // female01_skin_body_N.dds, and the path characters_v2/Female/Female01/Shared
                // textures.
                if (addedMtl.Type == "skin")
                {
                    ((XmlElement)colourMapNode).SetAttribute("generated", "true");
                    colourMapNode.InnerText = string.Format("{0}SkinBodyColour", this.gender);
                    
                    ((XmlElement)specularMapNode).SetAttribute("generated", "true");
                    specularMapNode.InnerText = string.Format("{0}SkinBodySpecular", this.gender);
                    
                    normalMapNode.InnerText = string.Format("{0}_skin_body_N.dds", this.subType.ToLower());
                
                    addedMtl.ShadingGroup = sourceMtlNode.SelectSingleNode("./@shadingGroup").Value;
                                    
                    // Attributes.Append returns the appended attribute, so its value is set on the
                    // same line.
                    mtlNode.Attributes.Append(cmpDoc.CreateAttribute("path")).Value = string.Format("characters_v2/{0}/{1}/Shared textures", this.gender, this.subType);
                    
                    addedMtl.Name = "Caucasian";
                }
            }
            modelNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t\t"));
            modelNode.AppendChild(cmpDoc.CreateElement("LOD"));
            modelNode.AppendChild(cmpDoc.CreateWhitespace("\n\t\t\t"));
            
            Component newComponent = new Component(cmpNode);
            
            string cmpPath = newComponentDoc.SelectSingleNode("/COMPONENT/@path").Value;
            // The model comes from the template's COMPONENT path attribute joined with its MODEL
            // name attribute.
            newComponent.Model = Path.Combine(cmpPath, newComponentDoc.SelectSingleNode("/COMPONENT/MODEL/@name").Value);
            
            // The controls are rebuilt from a fresh manifest query instead of inserting a single
            // control.
            this.componentList = this.componentManifest.GetComponentsByModel(this.modelPath);
            this.CreateComponentControls();
            
            foreach (ComponentControl cc in this.componentContainer.Controls)
            {
                // Node identity finds the new component's control. If the refreshed list does not
                // contain it, nothing is selected.
                if (cc.Component.SelectSingleNode(".") == cmpNode)
                {
                    cc.Select();
                    break;
                }
            }
        }
        
        private void deleteButton_Click(object sender, EventArgs e)
        {
            // With nothing selected, delete does nothing and leaves changeMade as it was.
            if (this.SelectedComponentControl == null)
            {
                return;
            }
            
            this.changeMade = true;
            
            // The component's own Delete runs first; then its control is taken out of the list.
            this.SelectedComponentControl.Component.Delete();
            this.componentContainer.Controls.Remove(this.SelectedComponentControl);
        }
    }
}
