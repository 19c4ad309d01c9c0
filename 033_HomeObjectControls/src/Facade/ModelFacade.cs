/*
 * Shows the three level-of-detail model file paths of a clothing object in read-only text boxes.
 * Attach looks up the object definition by uuid and takes the first bag in the clothing
 * component's "models" list. Only then does it bind the text boxes to LodFile1 to LodFile3. Each
 * LodFile value is found in two steps: LodRefN reads a reference string from the "lods" bag inside
 * the model bag, and the object definition then resolves that reference to a resource file.
 * _objectDef and _clothingModelBag are set only by Attach, so the properties and Initialise depend
 * on a successful Attach having run first.
 */
using System;
using System.Windows.Forms;
using Home.Dcc.Object;
using Home.Object;

namespace Home.Object.Controls.Facade
{
    public partial class ModelFacade : UserControl, IObjectFacade
    {
        /// <summary>
        /// First entry of the clothing component's "models" list; it stays null when Attach finds
        /// no model, and the control is then hidden.
        /// </summary>
        ObjectBag _clothingModelBag;
        IObjectDef _objectDef;

        /// <summary>
        /// The as cast yields null when the "lods" entry is not an ObjectBag.
        /// </summary>
        public ObjectBag GetLodsBag()
        {
            return _clothingModelBag["lods"] as ObjectBag;
        }

        public string ModelName
        {
            get
            {
                return SafeObjectAccess.SafeGetBagString(_clothingModelBag, "name", "");
            }
            set
            {
                SafeObjectAccess.SafeSetBagString(_clothingModelBag, "name", value);
            }
        }
        /// <summary>
        /// Resolves through LodRef1, with "Not found" passed as the fallback text for
        /// SafeGetResourceFile.
        /// </summary>
        public string LodFile1
        {
            get
            {
                return SafeObjectAccess.SafeGetResourceFile(_objectDef, LodRef1, "Not found");
            }
            set
            {
                SafeObjectAccess.SafeSetResourceFile(_objectDef, LodRef1, value);
            }
        }
        public string LodFile2
        {
            get
            {
                return SafeObjectAccess.SafeGetResourceFile(_objectDef, LodRef2, "Not found");
            }
            set
            {
                SafeObjectAccess.SafeSetResourceFile(_objectDef, LodRef2, value);
            }
        }
        public string LodFile3
        {
            get
            {
                return SafeObjectAccess.SafeGetResourceFile(_objectDef, LodRef3, "Not found");
            }
            set
            {
                SafeObjectAccess.SafeSetResourceFile(_objectDef, LodRef3, value);
            }
        }
        /// <summary>
        /// Value stored under "lod1" in the lods bag; LodFile1 uses it as the reference for the
        /// file lookup.
        /// </summary>
        public string LodRef1
        {
            get
            {
                return SafeObjectAccess.SafeGetBagString(GetLodsBag(), "lod1", "");
            }
            set
            {
                SafeObjectAccess.SafeSetBagString(GetLodsBag(), "lod1", value);
            }
        }
        public string LodRef2
        {
            get
            {
                return SafeObjectAccess.SafeGetBagString(GetLodsBag(), "lod2", "");
            }
            set
            {
                SafeObjectAccess.SafeSetBagString(GetLodsBag(), "lod2", value);
            }
        }
        public string LodRef3
        {
            get
            {
                return SafeObjectAccess.SafeGetBagString(GetLodsBag(), "lod3", "");
            }
            set
            {
                SafeObjectAccess.SafeSetBagString(GetLodsBag(), "lod3", value);
            }
        }
        public string ModelSkeleton
        {
            get
            {
                return SafeObjectAccess.SafeGetBagString(_clothingModelBag, "skeleton", "");
            }
            set
            {
                SafeObjectAccess.SafeSetBagString(_clothingModelBag, "skeleton", value);
            }
        }

        public ModelFacade()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run after _clothingModelBag is set, because the bindings read LodFile1 to LodFile3
        /// for their first Text, and those go through GetLodsBag. OnPropertyChanged would push text
        /// edits back through the LodFile setters.
        /// </summary>
        internal void Initialise()
        {
            modelFile1TextBox.DataBindings.Add("Text", this, "LodFile1", false, DataSourceUpdateMode.OnPropertyChanged);
            modelFile2TextBox.DataBindings.Add("Text", this, "LodFile2", false, DataSourceUpdateMode.OnPropertyChanged);
            modelFile3TextBox.DataBindings.Add("Text", this, "LodFile3", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        #region IObjectFacade Members

        void IObjectFacade.Attach(Uuid uuid, SceneInfo sceneInfo)
        {
            // For an unknown uuid the method returns early, leaving the control visible but
            // unbound.
            _objectDef = ObjectManager.Instance.GetObject(uuid);

            if (_objectDef == null)
            {
                return;
            }

            _clothingModelBag = GetClothingModelBag(_objectDef);

            // Objects without a clothing model get a hidden, disabled control instead of empty
            // fields.
            if (_clothingModelBag == null)
            {
                this.Enabled = false;
                this.Visible = false;

                return;
            }

            Initialise();
        }

        /// <summary>
        /// Returns null when the "clothing" component is absent, when its "models" data is not an
        /// ObjectList, or when that list is empty. Otherwise it returns the first entry cast to
        /// ObjectBag.
        /// </summary>
        private ObjectBag GetClothingModelBag(IObjectDef objectDef)
        {
            Uuid uuid = objectDef.Uuid;

            if (!objectDef.Components.ContainsKey("clothing"))
            {
                return null;
            }

            ObjectComponent clothingComponent = objectDef.Components["clothing"];

            ObjectList clothingModels = clothingComponent.GetData("models") as ObjectList;

            if (clothingModels == null)
            {
                return null;
            }

            if (clothingModels.Count < 1)
            {
                return null;
            }
            return (clothingModels[0] as ObjectBag);
        }

        #endregion
    }
}
