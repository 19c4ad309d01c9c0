using System;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Home.Object;
using Home.Object.Controls.Browser;
using Home.ObjectEditor.Commands;

namespace Home.ObjectEditor
    {
    /// <summary>
    /// DOM document editor for use with Enviro editor.
    /// </summary>
    public class ObjectDocumentEditor : DomDocumentEditor
        {
        #region Private Variables

        /// <summary>
        /// Current object def.
        /// </summary>
        private IObjectDef m_currentObject = null;

        /// <summary>
        /// Property grid.
        /// </summary>
        private ObjectPropertyGrid m_propertyGrid = null;

        /// <summary>
        /// Property container.
        /// </summary>
        private PropertyContainer m_propertyContainer = null;

        /// <summary>
        /// The object def tree.
        /// </summary>
        private ObjectTreeLister m_treeView = null;

        /// <summary>
        /// The object browser.
        /// </summary>
        private ObjectBrowserControl m_objectBrowser = null;

        /// <summary>
        /// Embeddable object overview.
        /// </summary>
        private ObjectOverview m_objectOverview = null;

        /// <summary>
        /// Resource overrider.
        /// </summary>
        private ResourceOverrideControl m_resourceOverrider = null;

        /// <summary>
        /// The control host service.
        /// </summary>
        private IControlHostService m_controlHostService = null;

        /// <summary>
        /// Editor info.
        /// </summary>
        private Sce.Atf.Applications.DocumentClientInfo m_editorInfo = null;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ObjectDocumentEditor()
            {
            // Create editor info object
            m_editorInfo = new Sce.Atf.Applications.DocumentClientInfo();
            // MultiDocument is false, matching the single m_currentObject field this editor keeps
            // for the open object.
            m_editorInfo.Extensions = new string[] { FileExtension };
            m_editorInfo.MultiDocument = false;
            m_editorInfo.NewIconName = StandardIcon.Document;
            m_editorInfo.OpenIconName = StandardIcon.Folder;
            m_editorInfo.FileType = ApplicationLocalisation.Instance.GetPhrase("Object");
            }

        /// <summary>
        /// Initialize the plugin.
        /// </summary>
        /// <param name="plugins">Dictionary containing plugins.</param>
        /// <returns>True if initialization succeeded.</returns>
        protected override bool Init(PluginDictionary plugins)
            {
            // Init the base editor
            if (base.Init(plugins))
                {
                // Register the plugins custom attributes and settings page
                plugins.Add(new ObjectEditorSettings());
                plugins.GetPlugin<ObjectEditorSettings>();

                // Hook into the repository when a new collection is inserted
                // NOTE: This is a static! Not unhooked on shutdown! May cause memory leaks.
                DomEditor.Repository.CollectionInserted += new EventHandler<CollectionEventArgs>(repository_CollectionInserted);

                // Create control objects
                m_propertyContainer = new PropertyContainer();
                // The grid is the one owned by the container, so registering and showing the
                // container is what puts the grid on screen.
                m_propertyGrid = m_propertyContainer.Properties;
                m_treeView = new ObjectTreeLister();
                m_resourceOverrider = new ResourceOverrideControl();

                // Register and display the tree/property grid
                m_controlHostService = plugins.GetPlugin<IControlHostService>();
                // Must run before any RegisterControl call, because it creates the registry and
                // client; calling it again forgets every control registered so far.
                ObjectEditorControlHost.Initialize(m_controlHostService, this);
                ObjectEditorControlHost.RegisterControl(m_treeView, StandardControlGroup.Left);
                ObjectEditorControlHost.RegisterControl(m_resourceOverrider, StandardControlGroup.BottomLeft);
                ObjectEditorControlHost.RegisterControl(m_propertyContainer, StandardControlGroup.Right);
                // Registration only records a control as hidden; ShowControl hands it to the host
                // service. The resource overrider is registered but stays hidden here.
                ObjectEditorControlHost.ShowControl<ObjectTreeLister>();
                ObjectEditorControlHost.ShowControl<PropertyContainer>();

                // The manager is created at most once; everything after this point reads
                // ObjectManager.Instance.
                if (ObjectManager.Instance == null)
                    {
                    ObjectManager.Create();
                    }

                // Needs m_controlHostService, assigned above. The browser and overview go straight
                // to the service rather than through ObjectEditorControlHost, so IsHidden and
                // GetControl do not know about them.
                PostInitialize();
                ObjectManager.Instance.SourceControlService = plugins.TryGetPlugin<ISourceControlService>();

                return true;
                }
            else
                {
                return false;
                }
            }

        /// <summary>
        /// To be called after config is set up.
        /// </summary>
        public void PostInitialize()
            {
            // Each call creates and registers a fresh browser and overview and subscribes to the
            // new browser's list.
            m_objectBrowser = new ObjectBrowserControl();
            m_objectOverview = new ObjectOverview();

            m_objectBrowser.Name = ApplicationLocalisation.Instance.GetPhrase("ObjectBrowserName");
            m_objectOverview.Name = ApplicationLocalisation.Instance.GetPhrase("ObjectOverviewName");

            m_controlHostService.RegisterControl(
                m_objectBrowser, StandardControlGroup.Left, this);
            m_controlHostService.RegisterControl(
                m_objectOverview, StandardControlGroup.Top, this);
            // From here on, selecting in the browser opens or closes objects through
            // OnBrowserSelectionChanged.
            m_objectBrowser.BrowserList.SelectedIndexChanged += OnBrowserSelectionChanged;
            }

        #endregion // Initialization

        /// <summary>
        /// Refreshes the content of the document editor.
        /// </summary>
        public void Refresh()
            {
            m_treeView.RefreshNodes();

            try
                {
                // Any exception from the grid refresh is discarded so the resource panel and
                // overview below still update.
                m_propertyGrid.Refresh();
                }
            catch { }

            // GetControl returns a registered control even while it is hidden, so the hidden check
            // keeps an unshown panel from being refreshed.
            if (!ObjectEditorControlHost.IsHidden<ResourceOverrideControl>())
                {
                ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Refresh();
                }

            if (CurrentObject != null)
                {
                m_objectOverview.SetObject(CurrentObject.Uuid);
                }
            else
                {
                m_objectOverview.SetObject(null);
                }

            }

        /// <summary>
        /// A null selection closes the open object; selecting the object already open does nothing;
        /// any other selection opens it.
        /// </summary>
        public void OnBrowserSelectionChanged(object sender, EventArgs e)
            {
            bool doOpen = false;

            if (m_objectBrowser.SelectedUuid != null)
                {
                if (CurrentObject != null)
                    {
                    if (!CurrentObject.Uuid.Equals(m_objectBrowser.SelectedUuid))
                        doOpen = true;
                    }
                else
                    doOpen = true;
                }
            else
                {
                CloseCurrentObject();
                }

            if (doOpen)
                {
                ObjectEditorFileCommands fileCmds = Plugins.GetPlugin<ObjectEditorFileCommands>();
                // A failed open is written to the output service as an info message and is not
                // rethrown, so the browser event handler never throws from here.
                try
                    {
                    fileCmds.OpenObject(m_objectBrowser.SelectedUuid);
                    }
                catch (Exception ex)
                    {
                    Pridaren.Utilities.IOutputService outService = Plugins.GetPlugin<Pridaren.Utilities.IOutputService>();
                    outService.Out(Pridaren.Utilities.MessageType.Info, ex.Message + "\n");
                    }
                }
            }

        /// <summary>
        /// Selects an item to show in the property grid.
        /// </summary>
        /// <param name="item">The item to display.</param>
        public void SelectItem(IParentable item)
            {
            // Null or any type not listed clears the grid selection.
            if (item is ObjectComponent)
                m_propertyGrid.SelectItem((ObjectComponent)item);
            else if (item is ObjectResource)
                m_propertyGrid.SelectItem((ObjectResource)item);
            else if (item is ObjectLocalisedItem)
                m_propertyGrid.SelectItem((ObjectLocalisedItem)item);
            else if (item is ObjectBag)
                m_propertyGrid.SelectItem((ObjectBag)item);
            else if (item is ObjectList)
                m_propertyGrid.SelectItem((ObjectList)item);
            else if (item is ObjectMetadata)
                m_propertyGrid.SelectItem((ObjectMetadata)item);
            else
                m_propertyGrid.ClearSelection();
            }

        /// <summary>
        /// Remove an item from the definition.
        /// Only some types can be removed.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        public void RemoveItem(IParentable item)
            {
            // Remove components/localised items from the object def (easy peasy)
            if (item is ObjectComponent)
                m_currentObject.RemoveComponent((ObjectComponent)item);
            else if (item is ObjectLocalisedItem)
                m_currentObject.RemoveLocalisedItem((ObjectLocalisedItem)item);
            else if (item is ObjectResource)
                m_currentObject.RemoveResource((ObjectResource)item);

            // Refresh the treeview
            m_treeView.RefreshNodes();
            }

        /// <summary>
        /// Closes the currently open object.
        /// </summary>
        public void CloseCurrentObject()
            {
            // If the manager no longer reports the object as existing, nothing is closed and
            // m_currentObject keeps its value.
            if (m_currentObject != null)
                {
                if (ObjectManager.Instance.DoesObjectExist(m_currentObject.Uuid))
                    {
                    // Close the current object before loading the new one
                    ObjectEditorFileCommands fileCommands = Plugins.GetPlugin<ObjectEditorFileCommands>();
                    // The active document is taken to be the one holding m_currentObject.
                    // m_currentObject stays set while Close runs, so OnDocumentClosed
                    // still sees it.
                    fileCommands.Close(DomDocument.ActiveDocument);
                    m_currentObject = null;
                    }
                }
            }

        #region Properties

        /// <summary>
        /// Get editor info. Used by editor to get information about the editor.
        /// </summary>
        public override Sce.Atf.Applications.DocumentClientInfo EditorInfo
            {
            get { return m_editorInfo; }
            }

        /// <summary>
        /// Get the currently open object.
        /// </summary>
        public IObjectDef CurrentObject
            {
            get { return m_currentObject; }
            }

        /// <summary>
        /// The open objects: the current object, when one is open.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IObjectDef> SelectedObjects
            {
            get { return m_currentObject != null ? new[] { m_currentObject } : new IObjectDef[0]; }
            }

        /// <summary>
        /// Shows the open object selected in the browser, as a save does.
        /// </summary>
        public void BindOpenObjects()
            {
            if (m_currentObject == null)
                return;
            m_objectBrowser.RefreshSync();
            m_objectBrowser.SelectedUuid = m_currentObject.Uuid;
            }

        /// <summary>
        /// Get the property grid.
        /// </summary>
        public ObjectPropertyGrid PropertyGrid
            {
            get { return m_propertyGrid; }
            }

        /// <summary>
        /// Get the object tree lister.
        /// </summary>
        public ObjectTreeLister TreeLister
            {
            get { return m_treeView; }
            }

        /// <summary>
        /// Get the object browser.
        /// </summary>
        public ObjectBrowserControl ObjectBrowser
            {
            get { return m_objectBrowser; }
            }

        /// <summary>
        /// Get the object overview.
        /// </summary>
        public ObjectOverview ObjectOverview
            {
            get { return m_objectOverview; }
            }

        /// <summary>
        /// Get the currently selected component, or null if nothing is selected.
        /// </summary>
        public ObjectComponent SelectedComponent
            {
            get { return m_propertyGrid.SelectedComponent; }
            }

        /// <summary>
        /// Get the currently selected resource, or null if nothing is selected.
        /// </summary>
        public ObjectResource SelectedResource
            {
            get { return m_propertyGrid.SelectedResource; }
            }

        /// <summary>
        /// Get the currently selected localisation item, or null if nothing is selected.
        /// </summary>
        public ObjectLocalisedItem SelectedLocalisationItem
            {
            get { return m_propertyGrid.SelectedLocalisedItem; }
            }

        /// <summary>
        /// Gets the currently selected ObjectList
        /// </summary>
        public ObjectList SelectedObjectList
            {
            get { return m_propertyGrid.SelectedList; }
            }

        /// <summary>
        /// Gets the currently selected ObjectBag
        /// </summary>
        public ObjectBag SelectedObjectBag
            {
            get { return m_propertyGrid.SelectedBag; }
            }

        /// <summary>
        /// Gets the currently selected metadata, or null if nothing is selected.
        /// </summary>
        public ObjectMetadata SelectedMetadata
            {
            get { return m_propertyGrid.SelectedMetadata; }
            }

        /// <summary>
        /// Get/Set the copied object
        /// </summary>
        public IParentable CopiedObject
            {
            get { return m_propertyGrid.CopiedObject; }
            set { m_propertyGrid.CopiedObject = value; }
            }

        /// <summary>
        /// Gets the currently selected Property Grid GridItem
        /// </summary>
        public System.Windows.Forms.GridItem SelectedGridItem
            {
            get { return m_propertyGrid.SelectedGridItem; }
            set { m_propertyGrid.SelectedGridItem = value; }
            }

        /// <summary>
        /// Get/Set the copied grid item
        /// </summary>
        public System.Windows.Forms.GridItem CopiedGridItem
            {
            get { return m_propertyGrid.CopiedGridItem; }
            set
                {
                m_propertyGrid.CopiedGridItem = value;
                // The value is read once, at copy time. Setting null clears both the item and its
                // stored value.
                m_propertyGrid.CopiedGridItemValue = value == null ? null : value.Value;
                }
            }

        /// <summary>
        /// Get the GridItem Value of the copied item. Needed to create behaviour where copied graph items
        /// dissappear after the first paste.
        /// </summary>
        public object CopiedGridItemValue
            {
            get { return m_propertyGrid.CopiedGridItemValue; }
            }

        /// <summary>
        /// Gets the namespace the editor uses for the object schema
        /// </summary>
        public static string Namespace
            {
            get { return ms_objectNamespace; }
            }

        /// <summary>
        /// Document type.
        /// </summary>
        protected override Type DocumentType
            {
            get
                {
                return typeof(ObjectDocument);
                }
            }

        #endregion // Properties

        /// <summary>
        /// Creates a DOM collection.
        /// </summary>
        /// <param name="uri">the uri for the collection.</param>
        /// <param name="isNew">Whether we are creating a new collection or opening an existing one.</param>
        /// <returns>A new DOM collection.</returns>
        public override DomCollection CreateCollection(Uri uri, bool isNew)
            {
            // Create a folder with the name of the new asset
            if (isNew)
                {
                // The object is created in the manager before the name dialog is shown.
                IObjectDef newObj = ObjectManager.Instance.CreateObject();

                NewObjectForm newObjDialog = new NewObjectForm();
                // The dialog result is ignored; only NameValue decides whether to continue.
                newObjDialog.ShowDialog();
                // An empty name returns null instead of a collection.
                if (String.IsNullOrEmpty(newObjDialog.NameValue))
                    {
                    return null;
                    }

                String objectName = newObjDialog.NameValue;

                //Add default name and description
                ObjectManager.Instance.SetDefaultHeaderData(newObj, objectName, "Object Description");

                //Update the uri to the uri of the newObj CollectionUri, plus the extension
                uri = new Uri(newObj.Uri, "Untitled.oxml");
                }

            // For an existing document the uri is used as passed in.
            return ObjectDocument.CreateCollection(uri);
            }

        /// <summary>
        /// Creates a DOM document instance.
        /// </summary>
        /// <param name="collection">the dom collection we will use to create a DOM document instance.</param>
        /// <returns>A new DOM document.</returns>
        protected override DomDocument CreateDocument(DomCollection collection)
            {
            return new ObjectDocument(collection, this);
            }

        /// <summary>
        /// When a DOM collection is inserted into the repository, notify external modifications
        /// if needed.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">The event args.</param>
        private void repository_CollectionInserted(object sender, CollectionEventArgs e)
            {
            // Forwards the static repository event to the overridable OnCollectionInserted.
            OnCollectionInserted(sender, e);
            }

        /// <summary>
        /// When a DOM collection is inserted into a repository.
        /// </summary>
        /// <param name="sender">event sender.</param>
        /// <param name="e">The event args.</param>
        protected override void OnCollectionInserted(object sender, CollectionEventArgs e)
            {
            }

        /// <summary>
        /// When a DOM document has been opened.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="read">Whether it was opened as readonly.</param>
        protected override void OnDocumentOpened(DomDocument document, bool read)
            {
            // The object's uuid is taken from the master collection's URI; a URI yielding no uuid
            // stops the open with an exception.
            Uuid uuid = ObjectManager.GetUuidFromObjectUri(document.MasterCollection.Uri);

            if (uuid == null)
                throw new InvalidOperationException(ApplicationLocalisation.Instance.GetPhrase("ErrorLoadingObject") + document.MasterCollection.Uri);

            // Get the object def and bind the tree
            m_currentObject = ObjectManager.Instance.GetObject(uuid);

            // The error message ends with the uuid that the manager could not resolve.
            if (m_currentObject == null)
                throw new InvalidOperationException(ApplicationLocalisation.Instance.GetPhrase("ErrorLoadingObject") + uuid.ToString());

            // The tree is bound to the object first, then to the grid and the localisation
            // settings, so selections in the tree reach the grid.
            m_treeView.BindToObject(m_currentObject);
            m_treeView.BindToPropertyGrid(m_propertyGrid);
            m_treeView.BindSettings(m_propertyContainer.ObjectLocalisationSettings);

            // A document opened for writing is dirty immediately, before any edit is made.
            if (!read)
                {
                // If the document was not read-only, mark it dirty
                document.Dirty = true;
                }

            // Set the tags
            m_propertyContainer.Tag = document;
            m_propertyContainer.Focus();

            // Show the overview
            m_objectOverview.SetObject(m_currentObject.Uuid);

            // Base handling runs only after the tree, grid and overview reflect the new object.
            base.OnDocumentOpened(document, read);
            }

        /// <summary>
        /// When a DOM document has been closed.
        /// </summary>
        /// <param name="document">The document</param>
        protected override void OnDocumentClosed(DomDocument document)
            {
            // Unbind from the tree lister
            m_propertyGrid.ClearSelection();
            // The grid selection is cleared before the tree is unbound, so the grid holds no item
            // from the closing object.
            m_treeView.ClearBinding();

            // Clear the cache for this object
            if (CurrentObject != null)
                {
                // CurrentObject still refers to the closing object here.
                ObjectManager.Instance.ClearCache(CurrentObject.Uuid);
                m_currentObject = null;
                }

            // Show the overview
            m_objectOverview.SetObject(null);

            base.OnDocumentClosed(document);
            }

        /// <summary>
        /// Objects namespace.
        /// </summary>
        public static string ms_objectNamespace = "http://schemas.example/schema/object";

        /// <summary>
        /// Catalogue namespace.
        /// </summary>
        public static string ms_objectCatalogueNamespace = "http://schemas.example/schema/objectcatalogue";

        #region Schema Constants

        /// <summary>
        /// The extension for object folders.
        /// </summary>
        public const string FileExtension = "oxml";

        #endregion

        }
    }
