/*
 * Edits the materials of one object and can refresh them from a template. Attach creates a
 * template object with ClothingObjectHandler, records its texture files, and binds one
 * MaterialStructureFacade to the template and one to the edited object; the template view and the
 * update buttons show only while the checkbox is ticked. Both buttons call DoCopy, which reapplies
 * materials and, for one button, refills every texture box with a merged, sorted list and the
 * placeholder text, which Validating then refuses for resource maps.
 */
namespace Home.Object.Controls.Facade
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Core;
    using Dcc.Object;
    using Dcc.Object.Handlers;

    public partial class MaterialsFacade : UserControl, IObjectFacade
    {
        /// <summary>
        /// Placeholder written into the texture boxes by DoCopy and looked for by the validation
        /// handler; both rely on this same text.
        /// </summary>
        private const string selectString = "Select or browse a texture...";
        private Uuid _uuid;
        private SceneInfo _sceneInfo;
        private List<string> _templateTextures;

        public MaterialsFacade()
        {
            InitializeComponent();

            this.Validating += new CancelEventHandler(MaterialsFacade_Validating);
        }

        void IObjectFacade.Attach(Uuid uuid, SceneInfo sceneInfo)
        {
            this.templateStructure.DataBindings.Add(new Binding("Visible", checkBox1, "Checked"));
            this.fixPanel.DataBindings.Add(new Binding("Visible", checkBox1, "Checked"));

            _uuid = uuid;
            _sceneInfo = sceneInfo;
            IObjectHandler handler = new ClothingObjectHandler();
            // The template object is created from the scene info with a null first argument; its
            // texture list is read once here and reused by every later DoCopy.
            Uuid templateUuid = handler.Create(null, sceneInfo);
            _templateTextures = GetTexturePaths(templateUuid);

            templateStructure.InitializeBindings(templateUuid);
            variationStructure.InitializeBindings(uuid);
        }

        private List<String> GetTexturePaths(Uuid uuid)
        {
            IObjectDef objectDef = ObjectManager.Instance.GetObject(uuid);
            List<string> texturePaths = new List<string>();
            // Only resources whose Type is exactly "texture" are collected, in resource order.
            foreach (ObjectLocalResource objectResource in objectDef.Resources)
            {
                if (objectResource.Type == "texture")
                {
                    texturePaths.Add(objectResource.File);
                }
            }
            return texturePaths;
        }

        /// <summary>
        /// Keeps the first occurrence of each string in its original order and case; with
        /// ignoreCase, ["A.dds", "a.dds", "B.dds"] becomes ["A.dds", "B.dds"]. Each string is
        /// compared with every kept one, so cost grows with the square of the count.
        /// </summary>
        private List<string> GetRemovedDuplicates(List<string> originalStrings, bool ignoreCase)
        {
            List<string> lowercaseStrings = new List<string>();
            bool isDuplicate;
            foreach (string s in originalStrings)
            {
                isDuplicate = false;
                foreach (string addedString in lowercaseStrings)
                {
                    if (addedString.Equals(s, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture))
                    {
                        isDuplicate = true;
                        break;
                    }
                } // foreach
                if (isDuplicate == false)
                {
                    lowercaseStrings.Add(s);
                }
            } // foreach
            return lowercaseStrings;
        }

        void MaterialsFacade_Validating(object sender, CancelEventArgs e)
        {
            List<string> invalidTextureTags = new List<string>();

            // get map views for all shaders on the variation
            List<MapView> mapViews = variationStructure.GetMapViews();

            foreach (MapView mapView in mapViews)
            {
                // if the path is still the dummy string and it is a resource, plus the accumulated message
                if (mapView.TexturePathComboBox.Text == selectString && mapView.IsResource)
                {
                    invalidTextureTags.Add(mapView.GetTag());
                    // Cancelling keeps focus on this control, so the user cannot move on while any
                    // resource map still shows the placeholder.
                    e.Cancel = true;
                }
            }

            if (invalidTextureTags.Count > 0)
            {
                // explain to the user what they have done wrong
                MessageBox.Show("Please specify textures for:\n\n" + string.Join("\n", invalidTextureTags.ToArray()),
                                "Unspecified Textures",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
            }
        }

        private void DoCopy(bool allowRearrangment)
        {
            // The object's current textures are read before SetObjectMaterials runs, so they can
            // still be offered in the rebuilt lists.
            List<string> origValues = GetTexturePaths(_uuid);
            IObjectHandler handler = new ClothingObjectHandler();
            ((ClothingObjectHandler)handler).SetObjectMaterials(ObjectManager.Instance.GetObject(_uuid), _sceneInfo);
            // The variation view is rebound so its map views match the newly applied materials
            // before any list is refilled.
            this.variationStructure.InitializeBindings(_uuid);

            if (allowRearrangment)
            {
                List<String> listOfValues = new List<String>();
                //First remove the old "select..." string - it shouldn't be in the list
                foreach (string origValue in origValues)
                {
                    if (!origValue.Equals(selectString))
                    {
                        listOfValues.Add(origValue);
                    }
                } // foreach

                //Add the textures from the template.
                foreach (string updateValue in _templateTextures)
                {
                    listOfValues.Add(updateValue);
                }

                //We potentially have added some duplicate strings, so remove them
                listOfValues = GetRemovedDuplicates(listOfValues, true);

                // sort the texture files into A to Z order
                listOfValues.Sort();

                // Each box gets its own copy of the list, because combo boxes sharing one data
                // source in a binding context also share the current item. Each is then made
                // editable and set to the placeholder.
                foreach (MapView mapView in variationStructure.GetMapViews())
                {
                    mapView.TexturePathComboBox.DataSource = new List<String>(listOfValues);
                    mapView.TexturePathComboBox.DropDownStyle = ComboBoxStyle.DropDown;
                    mapView.TexturePathComboBox.Text = selectString;
                }
            }
        }

        private void updateVariation_Click_1(object sender, System.EventArgs e)
        {
            // Reapplies materials and rebinds only, leaving the texture boxes as bound.
            DoCopy(false);
        }   

        private void button1_Click_1(object sender, System.EventArgs e)
        {
            // Also refills every texture box with the merged list and the placeholder.
            DoCopy(true);
        }
    }
}
