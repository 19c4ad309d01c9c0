/*
 * Stacks one EditView per object Uuid inside a scrolling panel, and rebuilds the stack whenever a
 * search on the EditManager completes. DoSearch stores the scene and search info, then starts the
 * search. The completion handler repopulates the views from GetUuids and creates a new object when
 * nothing was found and scene info is set. After any view is added or removed, every view
 * refreshes its order-related UI, and the Add button is re-evaluated against the handler's maximum
 * object count for the searched type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Home.Dcc.Object;
using Home.Dcc.Object.Handlers;
using Home.Editors;
using Home.Inventory;
using Home.Object.Controls.Properties;
using Home.Object.Attributes;

using LocalisedString = Home.Core.Localisation.LocalisedString;

namespace Home.Object.Controls.ObjectListEditor
{
    public partial class ObjectsEditor : UserControl
    {
        private EditManager _editManager = new EditManager();
        private SearchInfo _searchInfo = new SearchInfo();
        private SceneInfo _sceneInfo;

        /// <summary>
        /// Falls back to an empty string when there is no search info. The constructor binds this
        /// property to mayaFileTextBox.
        /// </summary>
        public string MayaFileDisplayName
        {
            get
            {
                if (_searchInfo != null)
                {
                    return _searchInfo.FilterString;
                }

                return "";
            }
        }

        public void AddAllObjectsCommittedEventHandler(EditManager.AllObjectsCommittedEventHandler handler)
        {
            _editManager.AllObjectsCommitted += new EditManager.AllObjectsCommittedEventHandler(handler);
        }

        public ObjectsEditor()
        {
            InitializeComponent();

            mayaFileTextBox.DataBindings.Add(new Binding("Text", this, "MayaFileDisplayName"));
            _editManager.SearchCompleted += new EditManager.SearchCompletedEventHandler(_editManager_SearchCompleted);

            // Notify our controls when a child edit view is removed.  This often means that it's time to
            // update the controls.
            editContainer.ControlRemoved += new ControlEventHandler(editContainer_ControlRemoved);
        }

        private void editContainer_ControlRemoved(object sender, ControlEventArgs e)
        {
            // The controls range from .editContainer.Height and downward.  So if we lopped off the top control,
            // then we need to move everything up.  Instead we'll just move everything up no matter which one
            // we removed.

            RefreshAllEditViews();
            RefreshControls();
        }

        public void ApplyPlugin(IExportManagerPlugin plugin)
        {
            plugin.Bind(_editManager);
        }

        public void CommitAll()
        {
            _editManager.CommitAll();
        }

        public void DoSearch(SearchInfo searchInfo, SceneInfo sceneInfo)
        {
            _sceneInfo = sceneInfo;
            _searchInfo = searchInfo;
            _editManager.Search(searchInfo);
        }

        private void Populate(List<Uuid> uuids)
        {
            // The children are copied to an array before Clear, so each one can still be disposed
            // after it has been detached.
            Control[] oldViews = new Control[editContainer.Controls.Count];
            editContainer.Controls.CopyTo(oldViews, 0);
            editContainer.Controls.Clear();
            foreach (Control oldView in oldViews)
                oldView.Dispose();

            foreach (Uuid uuid in uuids)
                AppendObject(uuid);

            RefreshAllEditViews();
            RefreshControls();
        }

        private void AppendObject(Uuid uuid)
        {
            EditView newControl = new EditView();
            newControl.Init(_editManager, uuid, _sceneInfo, toolTip1);
            // Each new view is docked Top. Moving it to child index 0 makes it dock last, so it
            // appears below the views already in the panel.
            newControl.Dock = DockStyle.Top;

            editContainer.Controls.Add(newControl);
            editContainer.Controls.SetChildIndex(newControl, 0);
        }

        void _editManager_SearchCompleted(object sender, int numFound, string phrase)
        {
            // Keeps only the file name without its extension. For example, "dir/model.mdl" becomes
            // "model".
            modelTemplateTextBox.Text = Path.GetFileNameWithoutExtension(phrase);

            Populate(_editManager.GetUuids());

            // An empty result with a known scene immediately creates a first object, so the user
            // never faces an empty list.
            if ((_editManager.GetUuids().Count == 0) && (_sceneInfo != null))
            {
                DoAdd();
            }
        }

        private void RefreshControls()
        {
            // A null handler leaves the Add button in its current state. A max of -1 means there
            // is no limit. For example, with max 2 and count 2 the button is disabled, and with
            // count 1 it is enabled.
            IObjectHandler handler = HandlerFactory.GetHandlerFromObjectType(_searchInfo.ObjectType);
            if (handler != null)
            {
                int max = handler.GetMaxNumObjects();
                int count = _editManager.BindingSource.Count;

                bool buttonEnabled = (count < max);
                if (max == -1)
                    buttonEnabled = true; // no max - infinite number of objects may be created
                addButton.Enabled = buttonEnabled;
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            DoAdd();
        }


        public void DoAdd()
        {
            IObjectDef object_def = ObjectManager.Instance.CreateObject();
            // The new object is registered as New, then gets its own view at the bottom. All views
            // are renumbered because the count changed.
            _editManager.SetExportType(object_def.Uuid, EditType.New);
            AppendObject(object_def.Uuid);
            RefreshAllEditViews();
            RefreshControls();
        }

        private void RefreshAllEditViews()
        {
            // Each child is cast to EditView, which holds because AppendObject is the only code
            // shown that adds children to editContainer.
            foreach (EditView edit_view in editContainer.Controls)
            {
                edit_view.UpdateOrderRelatedUi();
            }
        }
    }
}
